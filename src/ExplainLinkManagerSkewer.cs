/*
 * One second in it hides fadeManager; a second later it sets secondFadeManager.step to 1 before
 * activating it, so that manager's Start sees step 1.
 */
using UnityEngine;
using System.Collections;

public class ExplainLinkManagerSkewer : MonoBehaviour 
{	
	public GameObject fadeManager;
	
	public FadeManager secondFadeManager;
	
	void Start () 
	{
		StartCoroutine (LinkToExplain ());
	}
	
	IEnumerator LinkToExplain ()
	{
		yield	return new WaitForSeconds (1f);
		
		fadeManager.SetActive (false);
		
		yield return new WaitForSeconds (1f);
		
		secondFadeManager.step = 1;
		
		secondFadeManager.gameObject.SetActive (true);
	}
}
