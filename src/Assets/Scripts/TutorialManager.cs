/*
 * Runs a scripted tutorial as a singleton. StartTutorial builds a fixed list of eleven expected
 * actions. ShowWhatToDo points the finger guide at the current action. Act is called with each
 * player action: a match advances the index, and anything else shows the wrong icon. The guided
 * flag stops guidance from repeating until FalseGuide or WaitWrongIconFadeAway clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialManager : Singleton<TutorialManager> {
	public enum TUTORIAL_STATE
	{
		L_SWIPE, R_SWIPE, D_SWIPE, U_SWIPE, BOMB, HINT, TRACE, NOTHING
	}
	public bool isTutorial;
	public GuiderController fingerGuider, wrongGuider;

	/// <summary>
	/// True while the guide for the current step is shown; ShowWhatToDo returns early until it is
	/// cleared.
	/// </summary>
	bool guided;
	/// <summary>
	/// Keeps the wrong icon from being re-shown during its one-second display.
	/// </summary>
	bool wrongOnce;

	List<TUTORIAL_STATE> stateList;
	int stateIndex;

	public void FinishTutorial(){
		isTutorial = false;
	}

	/// <summary>
	/// Must run before ShowWhatToDo or Act, since those index stateList, which is built only here.
	/// </summary>
	public void StartTutorial(){
		isTutorial = true;
		stateIndex = 0;
		stateList = new List<TUTORIAL_STATE> ();
		stateList.Add (TUTORIAL_STATE.D_SWIPE);
		stateList.Add (TUTORIAL_STATE.D_SWIPE);
		stateList.Add (TUTORIAL_STATE.R_SWIPE);
		stateList.Add (TUTORIAL_STATE.D_SWIPE);
		stateList.Add (TUTORIAL_STATE.L_SWIPE);
		stateList.Add (TUTORIAL_STATE.BOMB);
		stateList.Add (TUTORIAL_STATE.HINT);
		stateList.Add (TUTORIAL_STATE.L_SWIPE);
		stateList.Add (TUTORIAL_STATE.D_SWIPE);
		stateList.Add (TUTORIAL_STATE.D_SWIPE);
		stateList.Add (TUTORIAL_STATE.D_SWIPE);
	}

	public void ShowWhatToDo(){
		if (isTutorial == false)
			return;
		if (guided == true)
			return;
		guided = true;
		GameObject g;
		// Swipe guides run from +200 to -200 along one axis, with the other axis fixed at 0.
		float swipeX = 0;
		float swipeY = 0;
		switch (stateList [stateIndex]) {
		case TUTORIAL_STATE.BOMB:
			g = GameObject.Find ("Items/Bomb");
			fingerGuider.ClickPosition (g.transform.position);
			break;
		case TUTORIAL_STATE.HINT:
			g = GameObject.Find ("Items/Hint");
			fingerGuider.ClickPosition (g.transform.position);
			break;
		case TUTORIAL_STATE.TRACE:
			g = GameObject.Find ("Items/Tail");
			fingerGuider.ClickPosition (g.transform.position);
			break;
		case TUTORIAL_STATE.U_SWIPE:
			Vector3 start = new Vector3 (swipeX, -200, 0);
			Vector3 end = new Vector3 (swipeX, 200, 0);
			fingerGuider.SwipeGuide (start, end);
			break;
		case TUTORIAL_STATE.D_SWIPE:
			start = new Vector3 (swipeX, 200, 0);
			end = new Vector3 (swipeX, -200, 0);
			fingerGuider.SwipeGuide (start, end);
			break;
		case TUTORIAL_STATE.L_SWIPE:
			start = new Vector3 (200, swipeY, 0);
			end = new Vector3 (-200, swipeY, 0);
			fingerGuider.SwipeGuide (start, end);
			break;
		case TUTORIAL_STATE.R_SWIPE:
			start = new Vector3 (-200, swipeY, 0);
			end = new Vector3 (200, swipeY, 0);
			fingerGuider.SwipeGuide (start, end);
			break;
		}

		Debug.Log ("Do"+ stateList [stateIndex].ToString());
	}

	void ShowWrongIcon(){
		if (isTutorial == false)
			return;
		if (wrongOnce == false) {
			wrongOnce = true;
			fingerGuider.DisableObject ();
			wrongGuider.WrongGuide ();
			// After one second both flags are cleared, so the next ShowWhatToDo shows the guide
			// again.
			Invoke ("WaitWrongIconFadeAway", 1);
			Debug.Log ("Show Wrong Icon");
		}
	}

	void WaitWrongIconFadeAway(){
		wrongOnce = false;
		guided = false;
	}

	/// <summary>
	/// Returns true when no tutorial is running or the action matches the current step, and false
	/// otherwise.
	/// </summary>
	public bool Act(TUTORIAL_STATE action){
		if (isTutorial == false)
			return true;
		if (stateList [stateIndex] == action) {
			Debug.Log ("Action - "+stateList[stateIndex].ToString());
			stateIndex++;
			// For BOMB, the guiders are left active and guided is cleared only after 0.65 seconds.
			if(action == TUTORIAL_STATE.BOMB){
				Invoke("FalseGuide",0.65f);
			} else {
				fingerGuider.DisableObject();
				wrongGuider.DisableObject();
				FalseGuide();
			}
			// After the eleventh matched action isTutorial becomes false, so later calls return
			// early.
			if(stateIndex >= stateList.Count)
				FinishTutorial();
			return true;
		} else {
			ShowWrongIcon();
		}
		return false;
	}

	void FalseGuide(){
		guided = false;
	}

	/// <summary>
	/// Returns NOTHING before StartTutorial has run or once every step is done.
	/// </summary>
	public TUTORIAL_STATE GetCurrentState(){
		if (stateList == null || stateIndex >= stateList.Count) {
			return TUTORIAL_STATE.NOTHING;
		}
		return stateList [stateIndex];
	}
	// Use this for initialization
	void Start () {		
	}
	
	// Update is called once per frame
	void Update () {		
	}
}
