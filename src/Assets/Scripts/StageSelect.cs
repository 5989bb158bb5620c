/*
 * Drives one stage button on the stage-select screen. SetMazeInfo reads the episode's star record
 * and the stage's data from DataManager, then sets the background colour, lock icon, stars, mode
 * icons and label, and stores ep, st and the mode flags on the component. OnStageSelect later
 * passes those stored values to GameManager to start the stage. Refresh re-runs SetMazeInfo with
 * the stored ep and st.
 */
using UnityEngine;

public class StageSelect : MonoBehaviour {
	public UILabel stageNumber;
	public UISprite[] stars;
	public UISprite[] icons;
	public UISprite lockSprite;
	public UISprite bg;

	/// <summary>
	/// Episode and stage numbers are 1-based; SetMazeInfo subtracts 1 from each before indexing
	/// arrays.
	/// </summary>
	public int ep, st;

	[HideInInspector]
	public bool move, big, multi;
	public enum BG_TYPE {
		LOCKED,
		CLEARED,
		OPENED,
	}
	public enum LOCK_TYPE {
		BOSS,
		NORMAL,
	}

	/// <summary>
	/// The game mode is set before GameStart, and the time and move counters are zeroed after it,
	/// for the stage this button stores.
	/// </summary>
	public void  OnStageSelect () {
		Singleton<GameManager>.Instance.SetGameMode(move, big, multi);
		Singleton<GameManager>.Instance.GameStart(ep,st);
		GameObject.Find("StageSelectUI").gameObject.SetActive(false);
		Singleton<GameManager>.Instance.timeElapsed = 0;
		Singleton<GameManager>.Instance.moveUsed = 0;
		
	}
	public void SetBG (BG_TYPE type) {
		switch (type) {
		case BG_TYPE.CLEARED:
			bg.color = new Color(217f/255f,138f/255f,41f/255f);
			break;
		case BG_TYPE.LOCKED:
			bg.color = new Color(128f/255f,128f/255f,128f/255f,55f/255f);
			break;
		case BG_TYPE.OPENED:
			bg.color = new Color(64f/255f,70f/255f,166f/255f);
			break;
		}
	}
	/// <summary>
	/// When the lock is hidden the stars are left as they are for SetStar to set; when it is shown
	/// all three stars are hidden.
	/// </summary>
	public void ShowLock(bool show,LOCK_TYPE type){
		if (show == false) {
			lockSprite.gameObject.SetActive(false);
			stageNumber.gameObject.SetActive(true);
		} else {
			for(int i = 0 ; i < 3; i++){
				stars[i].gameObject.SetActive(false);
			}
			lockSprite.gameObject.SetActive(true);
			stageNumber.gameObject.SetActive(false);
			if(type == LOCK_TYPE.BOSS){
				lockSprite.spriteName = "icon_lock_boss";
			} else {
				lockSprite.spriteName = "icon_lock_b";
			}
		}
	}
	/// <summary>
	/// Expects n from 0 to 3. The first n stars get the filled sprite and the rest the empty one;
	/// for n = 2, stars 0 and 1 are filled and star 2 is empty. n = 0 hides all three.
	/// </summary>
	public void SetStar(int n){
		if(n == 0){
			for(int i = 0 ; i < 3; i++){
				stars[i].gameObject.SetActive(false);
			}
			return;
		}
		for(int i = 0 ; i < n; i++){
			stars[i].spriteName = "icon_star_01";
			stars[i].gameObject.SetActive(true);
		}
		for(int i = n ; i < 3; i++){
			stars[i].spriteName = "icon_star_02";
			stars[i].gameObject.SetActive(true);
		}
	}
	public void SetMapType(bool move, bool big, bool multi){
		icons [0].gameObject.SetActive (move);
		icons [1].gameObject.SetActive (big);
		icons [2].gameObject.SetActive (multi);
		this.move = move;
		this.big = big;
		this.multi = multi;
		// Re-lays out the icons grid after the icons' active states change.
		this.transform.Find ("icons").GetComponent<UIGrid>().Reposition();
	}
	public void Refresh(){
		SetMazeInfo (ep, st);
	}
	public void SetMazeInfo(int episode, int stage){
		ep = episode;
		st = stage;
		StageDataList stageList = Singleton<DataManager>.Instance.stageDataList;
		EpisodeInfo[] eps = Singleton<DataManager>.Instance.episodeData.data;
		// A negative value means locked, 0 means opened but not cleared, and a positive value is
		// the star count earned.
		int clearStar = eps[episode - 1].star[stage - 1];
		LOCK_TYPE lockType;
		// Every sixteenth stage (16, 32, ...) shows the boss lock icon.
		if (stage % 16 == 0) {
			lockType = LOCK_TYPE.BOSS;
		} else {
			lockType = LOCK_TYPE.NORMAL;
		}

		if (clearStar < 0) {
			SetBG(BG_TYPE.LOCKED);
			this.GetComponent<UIButton>().enabled = false;
			ShowLock(true, lockType);
		} else if (clearStar == 0) {
			this.GetComponent<UIButton>().enabled = true;
			SetBG(BG_TYPE.OPENED);
			ShowLock(false, lockType);
			SetStar(0);
		}
		else {
			this.GetComponent<UIButton>().enabled = true;
			SetBG(BG_TYPE.CLEARED);
			ShowLock(false, lockType);
			SetStar(eps[episode - 1].star[stage - 1]);
		}

		bool m = false,b = false, mu = false;
		// Flattens episode and stage into one list index. For ep 2 and st 3 this gives 1 * STAGES
		// + 2.
		StageData data = stageList.stageDataList[((ep-1) * DataManager.STAGES) + (st-1)];
		int[] types = new int[3]{data.Type,data.Type2,data.Type3};
		// Type codes 2, 3 and 4 turn on multi, big and move; any other code sets nothing.
		for(int i = 0 ; i < types.Length ; i++){
			if(types[i] == 2) mu = true;
			if(types[i] == 3) b = true;
			if(types[i] == 4) m = true;
		}
		SetMapType(m,b,mu);

		stageNumber.text = st.ToString();

		// The first stage of the first episode is labelled "T" instead of "1".
		if (ep == 1 && st == 1) {		
			stageNumber.text = "T";
		}
	}
}
