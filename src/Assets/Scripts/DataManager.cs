using System.Collections;
using UnityEngine;

// Player progress (episodes, stages, daily quest, characters).
// Members only: loading, saving and GameClear come with the gameplay jobs.
public class DataManager : Singleton<DataManager> {
	public EpisodeData episodeData;
	public StageDataList stageDataList;
	public DailyQuestData dailyData;
	public CharacterData characterData;

	public bool isEpisodeDataLoaded;

	public void ReadAllData() {
	}

	public IEnumerator ReadAllDataRoutine() {
		yield break;
	}

	public void ReadStageData() {
	}

	public void SaveAllData() {
	}

	// Returns the stars earned; rewardGold gets the gold earned.
	public int GameClear(int ep, int stage, int star, out int rewardGold) {
		rewardGold = 0;
		return 0;
	}
}
