/*
 * Scores a skewer pass. Each 2D trigger contact either adds points for a caught object, hides that
 * object and shows a floating label, or, on the "BarCheck" layer, starts a delayed settlement.
 * Settlement (SetText) plays sounds and moves catch counts and combo bonuses into the manager's
 * scoreCount. It also tracks combo and fever counts and renumbers the labels from bottom to top.
 * State is shared with GameManagerSkewer through comboCount, feverCount, scoreCount, isLast and
 * isFeverCheck. Five pooled particle objects built in Awake are cycled by Particles after a
 * finishing success.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bar : MonoBehaviour {
	/// <summary>
	/// The values are cast to int and used as indexes into sceneAudioController.AudioDatas, so
	/// their order must match that array.
	/// </summary>
	enum SKEWERSOUND {ANSWER, FAIL, NUMBER, SUCCESS, WRONG_ANSWER, FINISH_SUCCESS, FINISH_FAIL};
	public float[] gradeMinScores;
	public float comboTime = 3f;
	/// <summary>
	/// Multiplier applied during fever: a catch adds comboCount*2 to point, so combo 4 adds 8.
	/// </summary>
	int feverScore = 2;
	public GameUiManager ui;
	public bool isCombo;
	public GameObject bar;
	public GameObject hand;
	public UISceneAudioController sceneAudioController;
	public GameObject particle;
	public GameObject particlePanel;
	/// <summary>
	/// Pool filled in Awake; Particles reads indexes 0 to 4, so it needs all five entries.
	/// </summary>
	List<GameObject> particles = new List<GameObject>();
	public GameManagerSkewer manager;

	public UILabel labelScore;
	public GameObject gameObjectCatchBG;
	public int resultScore;
	public UILabel labelCatch;

	public GameObject bonusCatch;
	public GameObject gameObjectLabelParent;
	UILabel bonusLabel;
	UISprite bonusPts;

	/// <summary>
	/// Labels created for catches during one pass; SetText sorts and renumbers them, then clears
	/// the list.
	/// </summary>
	BetterList<UILabel> listLabels = new BetterList<UILabel> ();

	/// <summary>
	/// Slot 0 matches "Full_hotdog(Clone)" and slots 1 to 6 match HotdogA to HotdogF in TurnOn.
	/// </summary>
	public GameObject[] arrayHotdogs;
	public Quaternion location;

	private bool isLast;
	/// <summary>
	/// Running per-catch value added to resultScore. It is reset to 0 only by WaitAndDestroy, and
	/// the value 50 marks a last-pass catch for SetText.
	/// </summary>
	private int point = 0;
	/// <summary>
	/// Set on the first contact of a pass and cleared by SetText, so sprites are copied once per
	/// pass.
	/// </summary>
	public bool isTrigger;
	int catchCount;

	private void Awake() {
		ui = GetComponent<GameUiManager>();
		bonusLabel = bonusCatch.GetComponentInChildren<UILabel>();
		bonusPts = bonusCatch.GetComponentInChildren<UISprite>();
		// The bonus stays hidden until a five-catch pass or a final pass with catches.
		bonusPts.enabled = false;
		bonusLabel.enabled = false;
		for(int i =0; i<5;i++)
		{
			GameObject p = NGUITools.AddChild(particlePanel,particle);
			p.transform.parent = particlePanel.transform;
			p.transform.localScale = new Vector3(1,1,1);
			p.transform.position = new Vector3(0,0,0);
			p.SetActive(false);
			Debug.Log(p.name);
			particles.Add(p);

		}
	}
	//스케웨어 정답체크
	void OnTriggerEnter2D(Collider2D other) {
		if(isTrigger == false )
		{
			// Copying starts at index 1, so arrayHotdogs[0] keeps its own sprite.
			isTrigger = true;
			if(GameObject.FindWithTag("ObjectSet")!=null)
			{
				SpriteRenderer[] spriteRenderers = GameObject.FindWithTag("ObjectSet").GetComponentsInChildren<SpriteRenderer>();
				int index = 1;
				foreach(SpriteRenderer spriteRenderer in spriteRenderers)
				{
					arrayHotdogs[index++].GetComponent<SpriteRenderer>().sprite = spriteRenderer.sprite;
				}
			}
		}
		// Copied at every contact; SetText's later label branch reads this copy, not the manager's
		// live flag.
		this.isLast = manager.isLast;
		//do Check
		if(other.gameObject.layer == LayerMask.NameToLayer("BarCheck")) // 백그라운드
		{
			StartCoroutine(SetText());
		}
		else
		{
			gameObjectCatchBG.SetActive(true);

			if(isLast == false)
			{
				// Point accumulates until WaitAndDestroy resets it. Without fever, three quick
				// catches give point 1, 2, 3 and add 6 to resultScore.
				if(manager.isFeverCheck == true)
				{
					point += manager.comboCount*feverScore;
				}
				else
				{
					point += 1;
				}
				
			}
			else
			{
				// A final-pass catch sets point to 50 and pays the combo bonus plus 5 straight
				// into the manager score; SetText tests point == 50 to report success.
				point = 50;
				manager.scoreCount += GetComboToScore(manager.comboCount);
				manager.scoreCount += 5;
			}
			resultScore += point;
			// TurnOn reads the object's name, so it runs before the object is deactivated.
			TurnOn(other.gameObject);
			other.gameObject.SetActive(false);
		}


		labelScore.text = resultScore +string.Empty;
	}


	/// <summary>
	/// Matches on exact object names; any other name adds no catch and no label.
	/// </summary>
	private void TurnOn(GameObject obj)
	{
		if(obj.name =="Full_hotdog(Clone)")
		{
			arrayHotdogs[0].SetActive(true);
			catchCount++;
			SetLabelPosition(arrayHotdogs[0],false,false);
		}
		else if(obj.name =="HotdogA")
		{
			catchCount++;
			arrayHotdogs[1].SetActive(true);
			SetLabelPosition(arrayHotdogs[1],false,false);
		}					
		else if(obj.name =="HotdogB")
		{
			catchCount++;
			arrayHotdogs[2].SetActive(true);
			SetLabelPosition(arrayHotdogs[2],false,false);
		}					
		else if(obj.name =="HotdogC")
		{
			catchCount++;
			arrayHotdogs[3].SetActive(true);
			SetLabelPosition(arrayHotdogs[3],false,false);
		}					
		else if(obj.name =="HotdogD")
		{
			catchCount++;
			arrayHotdogs[4].SetActive(true);	
			SetLabelPosition(arrayHotdogs[4],false,false);
		}					
		else if(obj.name =="HotdogE")
		{
			catchCount++;
			arrayHotdogs[5].SetActive(true);
			SetLabelPosition(arrayHotdogs[5],false,false);
		}					
		else if(obj.name =="HotdogF")
		{
			catchCount++;
			arrayHotdogs[6].SetActive(true);
			SetLabelPosition(arrayHotdogs[6],false,false);
		}					


	}



	/// <summary>
	/// Maps the object's position through the viewport into the UI camera's world space, then
	/// offsets it by the root's x of -1, 1 or anything else.
	/// </summary>
	private void SetLabelPosition(GameObject obj, bool isTotalPoint, bool isLast)
	{
		UILabel copyLabel = Instantiate(labelCatch) as UILabel;
		copyLabel.gameObject.SetActive (true);
		copyLabel.transform.parent = gameObjectLabelParent.transform;
		copyLabel.transform.localScale = new Vector3(1,1,1);
		Camera worldCamera = NGUITools.FindCameraForLayer(obj.layer);
		Camera uiCamera = NGUITools.FindCameraForLayer(copyLabel.gameObject.layer);
		Vector3 position = uiCamera.ViewportToWorldPoint(worldCamera.WorldToViewportPoint(obj.transform.position));
		position.z = 0f;
		copyLabel.transform.rotation = obj.transform.rotation;
		if(obj.transform.root.transform.position.x ==-1)
		{
			
			position.x += 0.2f;
			position.y+=-0.120f +0.05f;
		}else if(obj.transform.root.transform.position.x ==1)
		{
			position.x+=0.15f;
			position.y +=0.1f+0.05f;
		}else
		{
			position.x+=0.2f;
			position.y += 0.05f;
		}

		copyLabel.transform.position = position;
		// Saved so settingBonusLabel can give the bonus the same rotation as the last label.
		location = copyLabel.transform.localRotation;

		listLabels.Add(copyLabel);
		StartCoroutine (WaitAndDestroy(copyLabel));

	}
	//five score 
	IEnumerator SetText()
	{
		// The 0.1 s wait lets the other contacts of the same pass be counted before settling.
		yield return new WaitForSeconds(0.1f);
		Debug.Log("catchCount"+catchCount);
		isTrigger = false;
		if(manager.isLast == true && point == 50)
		{
			ui.UpdateMessage("FINISH SUCCESS");
			Singleton<UserDataManager>.Instance.Vibration();
			StartCoroutine("Particles");
			iTween.ShakePosition(bar, iTween.Hash("x", 0.1f, "y", 0.1f, "time", 0.1f));
			iTween.ShakePosition(hand, iTween.Hash("x", 0.05f, "y", 0.05f, "time", 0.1f));
			PlaySound((int)SKEWERSOUND.FINISH_SUCCESS);
			PlaySound((int)SKEWERSOUND.ANSWER);
		}else if(manager.isLast == true && point != 50)
		{
			ui.UpdateMessage("FINISH FAIL");
			PlaySound((int)SKEWERSOUND.FINISH_FAIL);
			PlaySound((int)SKEWERSOUND.WRONG_ANSWER);
		}
		if(catchCount == 0 && manager.isLast == false)
		{
			PlaySound((int)SKEWERSOUND.FAIL);
			PlaySound((int)SKEWERSOUND.WRONG_ANSWER);
		}else if(catchCount>0 && manager.isLast == false)
		{
			PlaySound((int)SKEWERSOUND.SUCCESS);
			PlaySound((int)SKEWERSOUND.ANSWER);
		}
		manager.scoreCount += catchCount;
		//UI 정리
		//Boom 체크
		if(catchCount == 5)
		{
			Debug.Log("StopCoroutine");
			Singleton<UserDataManager>.Instance.Vibration();
			iTween.ShakePosition(bar, iTween.Hash("x", 0.1f, "y", 0.1f, "time", 0.1f));
			iTween.ShakePosition(hand, iTween.Hash("x", 0.05f, "y", 0.05f, "time", 0.1f));
			bonusPts.enabled = true;
			bonusLabel.enabled = true;
			
			settingBonusLabel();
			manager.StopCoroutine("CheckCombo");
			Debug.Log("manager.comboCount"+manager.comboCount);
			//update

			ui.UpdateCombo(++manager.comboCount);

			//check pever
			if(manager.isFeverCheck == false)
			{
				manager.feverCount++;
			}

		}else
		{
			
			manager.scoreCount += GetComboToScore(manager.comboCount);
			manager.comboCount = 0;
			manager.feverCount = 0;
		}

		// An empty pass also costs one score point.
		if(catchCount == 0)
		{
			manager.comboCount = 0;
			manager.scoreCount -= 1;
			
		}
		// Fever starts after five five-catch passes in a row, but not on the final pass.
		if(manager.feverCount == 5 && manager.isFeverCheck == false && manager.isLast == false)
		{
			Debug.Log("fever"+manager.feverCount);
			manager.isFeverCheck = true;
			manager.isFever = true;
			manager.StartCoroutine("feverAnimation");
		}



		this.collider2D.enabled = false;
		UILabel temp = null;
		
		yield return new WaitForSeconds(0.05f);
		Debug.Log("point"+point);
		if(isLast == false)
		{

			// Swaps neighbours by inserting the later label before the earlier one and removing
			// the duplicate, sorting by ascending y. Labels at y 0.3 and 0.1 swap, so the lower
			// one reads "+1".
			for(int i = 0; i<catchCount-1; i++)
			{
				
				for(int j = 0; j<catchCount-1; j++)
				{
					if(listLabels[j].transform.position.y >listLabels[j+1].transform.position.y)
					{
						temp = listLabels[j+1];
						listLabels.Insert(j, temp);
						listLabels.RemoveAt(j+2);
						
					}
				}
			}
			for(int i = 0; i<catchCount; i++)
			{
				listLabels[i].text = "+"+(i+1);
			}
		}else if(catchCount != 0)
		{
			Debug.Log("finish");
			
			bonusPts.enabled = true;
			bonusLabel.enabled = true;
			
			bonusCatch.transform.localPosition = new Vector3(60, 310, 0);
		}
		catchCount = 0;
		listLabels.Clear();
	}

	/// <summary>
	/// After 0.7 s it hides the bonus, destroys the label and resets point, which ends the
	/// accumulation streak.
	/// </summary>
	IEnumerator WaitAndDestroy(UILabel label)
	{
		yield return new WaitForSeconds(0.7f);
		bonusPts.enabled = false;
		bonusLabel.enabled = false;
		
		Destroy(label.gameObject);
		point = 0;
	}


	private void PlaySound(int index)
	{
		sceneAudioController.PlayOneShot(sceneAudioController.AudioDatas[index].clip);
	}

	private void settingBonusLabel()
	{
		// Blue puts the bonus on the left at x -60; red or neither puts it at x 60. Both flags are
		// cleared afterwards.
		if( manager.isblue)
		{
			bonusCatch.transform.localPosition = new Vector3(-60, 310, 0);
		}
		else if ( manager.isRed)
		{
			bonusCatch.transform.localPosition = new Vector3(60, 310, 0);
		}
		else
		{
			bonusCatch.transform.localPosition = new Vector3(60, 310, 0);
		}
		bonusCatch.transform.localRotation = location;
		manager.isRed = manager.isblue = false;
	}

	public int GetComboToScore(int comboCount)
	{
		int value = 0;
		// Integer division buckets the combo by threes. For example, 0-2 give 0, 3-5 give 1, and
		// 30-32 give 18. Exactly 30 is overridden to 23, and 33 or more match no case and give 0.
		switch(comboCount / 3)
		{
		case 1:
			value = 1;
			break;
		case 2:
			value = 2;
			break;
		case 3:
			value = 4;
			break;
		case 4:
			value = 5;
			break;
		case 5:
			value = 8;
			break;
		case 6:
			value = 10;
			break;
		case 7:
			value = 12;
			break;
		case 8:
			value = 14;
			break;
		case 9:
			value = 16;
			break;
		case 10:
			value = 18;
			break;
		}
		if(comboCount == 30)
		{
			value = 23;
		}
		return value;
		
	}

	IEnumerator Particles()
	{
		// The loop has no exit, so it runs until stopped or its object is disabled. Each round
		// fires five short bursts at random positions near the four corners, taking about 0.6 s.
		while(true)
		{
			particles[0].transform.localPosition = new Vector3(Random.Range(-400f,-500f),Random.Range(-250f,-450f),0);
			particles[0].SetActive(true);
			particles[0].GetComponent<ParticleSystem>().Play();	
			yield return new WaitForSeconds(0.1f);	
			particles[0].GetComponent<ParticleSystem>().Stop();
			particles[1].transform.localPosition = new Vector3(Random.Range(-400f,-500f),Random.Range(580f,880f),0);
			particles[1].SetActive(true);
			particles[1].GetComponent<ParticleSystem>().Play();	
			yield return new WaitForSeconds(0.2f);
			particles[1].GetComponent<ParticleSystem>().Stop();
			particles[2].transform.localPosition = new Vector3(Random.Range(400f,500f),Random.Range(570f,880f),0);
			particles[2].SetActive(true);
			particles[2].GetComponent<ParticleSystem>().Play();	
			yield return new WaitForSeconds(0.1f);
			particles[2].GetComponent<ParticleSystem>().Stop();
			particles[3].transform.localPosition = new Vector3(Random.Range(450f,580f),Random.Range(-250f,-450f),0);
			particles[3].SetActive(true);
			particles[3].GetComponent<ParticleSystem>().Play();	
			yield return new WaitForSeconds(0.1f);
			particles[3].GetComponent<ParticleSystem>().Stop();
			particles[4].transform.localPosition = new Vector3(Random.Range(450f,550f),Random.Range(570f,880f),0);
			particles[4].SetActive(true);
			particles[4].GetComponent<ParticleSystem>().Play();	
			yield return new WaitForSeconds(0.1f);
			particles[4].GetComponent<ParticleSystem>().Stop();



		}

	}
}
