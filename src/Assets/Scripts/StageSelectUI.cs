using UnityEngine;

// Stage list of an episode (object named "StageSelectUI"): its 80 StageSelect items, and the way back to the episodes.
public class StageSelectUI : MonoBehaviour {
	public UILabel episodeLabel;

	public void init(int ep) {
		StageSelect[] stages = GetComponentsInChildren<StageSelect>(true);
		for (int i = 0; i < stages.Length; i++) {
			stages[i].SetMazeInfo(ep, i + 1);
		}
		episodeLabel.text = ep > 10 ? "Premium " + (ep - 10).ToString("D2") : "Episode " + ep.ToString("D2");
	}

	public void TurnOn() {
		gameObject.SetActive(true);
	}

	public void TurnOff() {
		gameObject.SetActive(false);
	}

	// Back button: the episode list, refreshed.
	public void OnBack() {
		GameManager.Instance.ShowStageSelectUI(false);
		GameManager.Instance.ShowEpisodeSelectUI(true);
		GameManager.Instance.episodeUI.init();
	}
}
