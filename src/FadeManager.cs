/*
 * One second after it starts, swaps backgrounds by step (0: title to link, 1: link to explain, any
 * other value: no swap), then shows fadeIn and hides fadeOut 0.05 s later.
 */
using UnityEngine;
using System.Collections;

public class FadeManager : MonoBehaviour {
	
	public GameObject fadeIn;
	
	public GameObject fadeOut;
	
	public int step;
	
	public GameObject titleBG;
	
	public GameObject linkBG;
	
	public GameObject explainBG;
	
	void Start () 
	{
		StartCoroutine (StartFading ());
	}
	
	IEnumerator StartFading ()
	{	
		yield return new WaitForSeconds (1f);
		
		if (step == 0)
		{
			titleBG.SetActive (false);
			linkBG.SetActive (true);
		}
		else if (step == 1)
		{
			linkBG.SetActive (false);
			explainBG.SetActive (true);
		}
		
		fadeIn.SetActive (true);
		
		yield return new WaitForSeconds (0.05f);
		fadeOut.SetActive (false);
	}
}
