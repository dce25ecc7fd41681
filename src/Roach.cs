/*
 * Moves a roach each frame along its local up direction and reports to the CatchRoachGameManager
 * on the scene object named "0_manager". Hitting a layer-8 collider queues it in the manager's
 * dieRoaches, while touching a checker marks that lane occupied. Leaving the screen bounds frees
 * its lane, removes it from ins_roaches and ends the game. Die, called by the manager, scores 1 or
 * 2, can add combo, plays hit effects and destroys the object after five seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class Roach : MonoBehaviour {
	public float speed = 2f;
	/// <summary>
	/// Defaults to 0 if the roach never touched a checker, so leaving or dying then clears lane 0.
	/// </summary>
	public int occupiedCheckerIndex;
	public bool isKingRoach;
	public bool isAlive = true;
	public Animator ani;
	public GameObject p_deadJuice;
	
	private CatchRoachGameManager manager;
    public UISceneAudioController sceneAudioController;
    // audio constant
    enum CATCHROACHSOUND { DIE, HIT };
    void Awake(){
		manager = GameObject.Find("0_manager").GetComponent<CatchRoachGameManager>();
	}

	void Update(){
		if(isAlive){
			// Direction comes from the spawn rotation: down for lane roaches, sideways for side
			// roaches.
			transform.position += transform.up * Time.deltaTime * speed;			
		}
		// Below y -6 or beyond x ±6.5; side roaches start at ±5, so they escape only after
		// crossing the screen.
		if(transform.position.y < -6 || Mathf.Abs(transform.position.x) > 6.5f){
			
			// 체커 오브젝트 FALSE!!
			manager.isChekerOccupied[occupiedCheckerIndex] = false;
			// 매니저 리스트에서 지우기
			manager.ins_roaches.Remove(this.gameObject);
			manager.GameOver();

			Destroy(gameObject);
		}
	}

	public void Die(bool addCombo)
    {
        PlaySound(CATCHROACHSOUND.DIE.GetHashCode());
        PlaySound(CATCHROACHSOUND.HIT.GetHashCode());
        
        // Cleared first so later collisions neither queue it again nor mark lanes, and Update
        // stops moving it.
        isAlive = false;
		
		// 점수 추가
		if(!isKingRoach) manager.AddScore(1);
		else manager.AddScore(2);

		// 콤보 추가
		if(addCombo) manager.AddCombo();

		// 죽었음을 전달
		if(ani) ani.Play("die");

		// 체커 오브젝트 FALSE!!
		manager.isChekerOccupied[occupiedCheckerIndex] = false;

		// 피버중에 위치변화가 없는 애들은 매니저에서 미리 지워진다.
		if(addCombo) manager.ins_roaches.Remove(this.gameObject);

		iTween.PunchScale(gameObject, Vector3.one*.3f, .5f);

		LeanTween.rotateLocal(ani.gameObject, new Vector3(0f,0f,Random.Range(-40f, 40f)), .05f).setEase(LeanTweenType.easeOutSine);

		// 체액 뿌린다
		GameObject deadJuice = Instantiate(p_deadJuice, gameObject.transform.position, Quaternion.Euler(0f,0f,Random.Range(-180f,180f))) as GameObject;
		if(isKingRoach){
			// The king roach's splash grows to 0.7 and a normal one to 1.2.
			LeanTween.scale(deadJuice, Vector3.one*.7f, .8f).setEase(LeanTweenType.easeOutSine);
		} else {
			LeanTween.scale(deadJuice, Vector3.one*1.2f, .8f).setEase(LeanTweenType.easeOutSine);
		}
		LeanTween.value(deadJuice, t=>{
			Color col = deadJuice.GetComponent<SpriteRenderer>().color;
			deadJuice.GetComponent<SpriteRenderer>().color = new Color(col.r, col.g, col.b, t);
		},1,0,1).setDelay(1f);
		LeanTween.value(ani.gameObject, t=>{
			Color col = ani.gameObject.GetComponent<SpriteRenderer>().color;
			ani.gameObject.GetComponent<SpriteRenderer>().color = new Color(col.r, col.g, col.b, t);
		},1,0,1).setDelay(1f);
		Destroy(deadJuice, 3f);

		Destroy(gameObject, 5);
	}

	void OnCollisionEnter(Collision col){
		if(col.gameObject.layer == 8){
			if(isAlive){
				// Only living roaches are queued, and the kill happens later in the manager's
				// coroutine.
				manager.dieRoaches.Enqueue(this);
			}
		}
	}

	/// <summary>
	/// Re-marks the lane on every frame of contact; OnCollisionExit clears it even after death.
	/// </summary>
	void OnCollisionStay(Collision col){
		if(!isAlive) return;

		switch(col.gameObject.name){
			case "checker1":
			manager.isChekerOccupied[0] = true;
			occupiedCheckerIndex = 0;
			break;
			case "checker2":
			manager.isChekerOccupied[1] = true;
			occupiedCheckerIndex = 1;
			break;
			case "checker3":
			manager.isChekerOccupied[2] = true;
			occupiedCheckerIndex = 2;
			break;
		}
	}

	void OnCollisionExit(Collision col){
		switch(col.gameObject.name){
			case "checker1":
			manager.isChekerOccupied[0] = false;
			break;
			case "checker2":
			manager.isChekerOccupied[1] = false;
			break;
			case "checker3":
			manager.isChekerOccupied[2] = false;
			break;
		}
	}
    void PlaySound(int index)
    {
        sceneAudioController.PlayOneShot(sceneAudioController.AudioDatas[index].clip);
    }
}
