/*
 * Plays a scripted tutorial in three rounds, centre then left then right, each coroutine starting
 * the next when it ends and the last loading the GameSkewer scene. Each round shows its set, plays
 * its button's Animation one second later, then after two more seconds moves and tilts Bar to show
 * the result. One second after that it hides the set and puts Bar back at barOrigin with no
 * rotation.
 */
using UnityEngine;
using System.Collections;

public class ExplainManager : MonoBehaviour {
	
	public GameObject Bar;
	
	public GameObject centerSet;
	
	public GameObject cButton;
	
	public GameObject leftSet;
	
	public GameObject lButton;
	
	public GameObject rightSet;
	
	public GameObject rButton;
	
	/// <summary>
	/// Captured in Start before the first round, so every round can put Bar back at the same place.
	/// </summary>
	private Vector3 barOrigin = Vector3.zero;
	
	void Start () 
	{
		barOrigin = Bar.transform.position;
		StartCoroutine (CenterButton ());
	}
	
	IEnumerator LeftButton ()
	{
		yield return new WaitForSeconds (1f);
		leftSet.SetActive (true);
		
		yield return new WaitForSeconds (1f);
		Animation animationB = lButton.GetComponent<Animation>();
		animationB.Play ();
		
		yield return new WaitForSeconds (2f);
		animationB.Stop ();
		Bar.transform.Translate (new Vector3 (0f, 2.4f, 0f));
		Bar.transform.rotation = Quaternion.Euler (0f, 0f , -35f);
		
		yield return new WaitForSeconds (1f);
		leftSet.SetActive (false);
		Bar.transform.rotation = Quaternion.Euler (0f, 0f, 0f);
		Bar.transform.position = barOrigin;
		
		StartCoroutine (RightButton ());
	}
	
	IEnumerator CenterButton ()
	{
		yield return new WaitForSeconds (1f);
		centerSet.SetActive (true);
		
		yield return new WaitForSeconds (1f);
		Animation animationA = cButton.GetComponent<Animation>();
		animationA.Play ();
		
		yield return new WaitForSeconds (2f);
		animationA.Stop ();
		Bar.transform.Translate (new Vector3 (0f, 2f, 0f));
		
		yield return new WaitForSeconds (1f);
		centerSet.SetActive (false);
		Bar.transform.position = barOrigin;
		
		StartCoroutine (LeftButton ());
	}
	
	IEnumerator RightButton ()
	{
		yield return new WaitForSeconds (1f);
		rightSet.SetActive (true);
		
		yield return new WaitForSeconds (1f);
		Animation animationC = rButton.GetComponent<Animation>();
		animationC.Play ();
		
		yield return new WaitForSeconds (2f);
		animationC.Stop ();
		Bar.transform.Translate (new Vector3 (0.1f, 2.4f, 0f));
		Bar.transform.rotation = Quaternion.Euler (0f, 0f , 35f);
		
		yield return new WaitForSeconds (1f);
		rightSet.SetActive (false);
		Bar.transform.rotation = Quaternion.Euler (0f, 0f, 0f);
		Bar.transform.position = barOrigin;
		
		yield return new WaitForSeconds (1f);
		
		// The centre and left rounds take five seconds each and this one six, so the scene changes
		// about sixteen seconds after Start.
		Application.LoadLevel ("GameSkewer");
	}
}
