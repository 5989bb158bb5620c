using UnityEngine;

// Result screen (object named "ResultUI"): stars and reward of a clear, or the fail; Next / Retry / back to the list.
public class ResultUI : MonoBehaviour {
	public UILabel title;
	public UISprite[] stars;
	public UILabel reward;
	public GameObject btnNext;

	public void ShowClear(int star, int reward, int gold) {
		gameObject.SetActive(true);
		title.text = "CLEAR";
		for (int i = 0; i < stars.Length; i++) {
			stars[i].gameObject.SetActive(true);
			stars[i].spriteName = i < star ? "icon_star_01" : "icon_star_02";
		}
		this.reward.text = "+" + (reward + gold);
		// A daily quest's stars and bonus are credited here (a stage's by DataManager.GameClear).
		if (Singleton<DailyQuestManager>.Instance.isDaily) {
			WealthManager.Instance.AddGem(reward + gold);
		}
		// No next stage after an episode's stage 80.
		btnNext.SetActive(!Singleton<DailyQuestManager>.Instance.isDaily && GameManager.Instance.Stage % DataManager.STAGES != 0);
	}

	public void ShowFail() {
		gameObject.SetActive(true);
		title.text = "FAIL";
		for (int i = 0; i < stars.Length; i++) {
			stars[i].gameObject.SetActive(false);
		}
		reward.text = string.Empty;
		btnNext.SetActive(false);
	}

	public void OnNext() {
		GameManager.Instance.NextStage();
	}

	public void OnRetry() {
		GameManager.Instance.Restart();
	}

	// Back to the stage list of the episode; a daily quest ends and goes back to the lobby.
	public void OnList() {
		if (Singleton<DailyQuestManager>.Instance.isDaily) {
			Singleton<DailyQuestManager>.Instance.DailyQuestEnd();
			GameManager.Instance.episodeUI.BackToMain();
			return;
		}
		gameObject.SetActive(false);
		Singleton<MazeLoader>.Instance.DestroyMaze();
		GameManager.Instance.ShowGameUI(false);
		GameManager.Instance.ShowStageSelectUI(true);
		GameManager.Instance.RefreshStageSelect();
	}
}
