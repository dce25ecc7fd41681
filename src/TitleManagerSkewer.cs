/*
 * Shows three title labels one after another, each with a brief shake, then turns on fadeManager
 * one second after the last. Android's back key skips straight to the GameSkewer scene.
 */
using UnityEngine;
using System.Collections;

public class TitleManagerSkewer : MonoBehaviour
{
	public GameObject fadeManager;
	
	public UILabel titleA;
	
	public UILabel titleB;
	
	public UILabel titleC;
	
	private Vector3 titlePositionA = Vector3.zero;
	
	private Vector3 titlePositionB = Vector3.zero;
	
	private Vector3 titlePositionC = Vector3.zero;
	
	void Start () 
	{
		StartCoroutine (ShowLabel ());
		// ShowLabel waits 0.5 s before its first read, so these start positions are already stored
		// when it needs them.
		titlePositionA = titleA.gameObject.transform.position;
		titlePositionB = titleB.gameObject.transform.position;
		titlePositionC = titleC.gameObject.transform.position;
	}
	
	void Update () 
	{
		if(Application.platform == RuntimePlatform.Android)
	      if (Input.GetKeyDown (KeyCode.Escape))
	      {
	           Application.LoadLevel("GameSkewer");
	      }
	}
	
	IEnumerator ChangeBackground ()
	{
		yield return new WaitForSeconds (1f);
		
		fadeManager.SetActive (true);
	}
	
	IEnumerator ShowLabel ()
	{
		yield return new WaitForSeconds (0.5f);
		
		titleA.gameObject.SetActive (true);
		float deltaTime = 0f;
		// Each frame the label is reset to its stored position and then offset by up to 0.05 on x
		// and y, so the jitter never drifts; the loop runs until 0.3 s of frame time has added up.
		while (deltaTime < 0.3f)
		{
			deltaTime += Time.deltaTime;
			titleA.transform.position = titlePositionA;
			Vector3 pos = Vector3.zero;
			
			pos.x = Random.Range (-0.05f, 0.05f);
			pos.y = Random.Range (-0.05f, 0.05f);
			
			titleA.transform.position += pos;
			yield return new WaitForEndOfFrame ();
		}
		// Puts the label back exactly at rest after the shake; titleB and titleC repeat this with
		// 0.5 s gaps.
		titleA.transform.position = titlePositionA;
		
		yield return new WaitForSeconds (0.5f);
		
		titleB.gameObject.SetActive (true);
		deltaTime = 0f;
		while (deltaTime < 0.3f)
		{
			deltaTime += Time.deltaTime;
			titleB.transform.position = titlePositionB;
			Vector3 pos = Vector3.zero;
			
			pos.x = Random.Range (-0.05f, 0.05f);
			pos.y = Random.Range (-0.05f, 0.05f);
			
			titleB.transform.position += pos;
			yield return new WaitForEndOfFrame ();
		}
		titleB.transform.position = titlePositionB;
		
		yield return new WaitForSeconds (0.5f);
		
		titleC.gameObject.SetActive (true);
		deltaTime = 0f;
		while (deltaTime < 0.3f)
		{
			deltaTime += Time.deltaTime;
			titleC.transform.position = titlePositionC;
			Vector3 pos = Vector3.zero;
			
			pos.x = Random.Range (-0.05f, 0.05f);
			pos.y = Random.Range (-0.05f, 0.05f);
			
			titleC.transform.position += pos;
			yield return new WaitForEndOfFrame ();
		}
		titleC.transform.position = titlePositionC;
		
		StartCoroutine (ChangeBackground ());
	}
}
