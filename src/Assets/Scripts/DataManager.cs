using System.Collections;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

// Player progress (episodes, stages, daily quest, characters), kept as JSON under persistentDataPath,
// and the stage types of all 1,600 stages (Resources/StageData).
public class DataManager : Singleton<DataManager> {
	public const int EPISODES = 20;
	public const int STAGES = 80;

	public EpisodeData episodeData;
	public StageDataList stageDataList;
	public DailyQuestData dailyData;
	public CharacterData characterData;

	public bool isEpisodeDataLoaded;

	class SaveData {
		public EpisodeData episodeData;
		public DailyQuestData dailyData;
		public CharacterData characterData;
	}

	string SavePath {
		get { return Path.Combine(Application.persistentDataPath, "SaveData.json"); }
	}

	public void ReadAllData() {
		SaveData save = null;
		if (File.Exists(SavePath)) {
			try {
				save = JsonConvert.DeserializeObject<SaveData>(File.ReadAllText(SavePath));
			} catch (System.Exception e) {
				Debug.LogError("세이브 데이터 읽기 실패: " + e.Message);
			}
		}
		if (save == null) {
			save = new SaveData();
		}
		episodeData = save.episodeData ?? NewEpisodeData();
		dailyData = save.dailyData ?? new DailyQuestData();
		characterData = save.characterData ?? new CharacterData();
		dailyData.LoadDone = true;
		isEpisodeDataLoaded = true;
	}

	// Episode 1 is open with its stage 1; everything else is locked.
	EpisodeData NewEpisodeData() {
		EpisodeData data = new EpisodeData();
		data.data = new EpisodeInfo[EPISODES];
		for (int i = 0; i < EPISODES; i++) {
			data.data[i] = new EpisodeInfo();
			data.data[i].star = new int[STAGES];
			for (int j = 0; j < STAGES; j++) {
				data.data[i].star[j] = -1;
			}
		}
		data.data[0].opened = true;
		data.data[0].star[0] = 0;
		return data;
	}

	public IEnumerator ReadAllDataRoutine() {
		ReadAllData();
		yield break;
	}

	public void ReadStageData() {
		TextAsset asset = Resources.Load<TextAsset>("StageData");
		stageDataList = JsonConvert.DeserializeObject<StageDataList>(asset.text);
	}

	public void SaveAllData() {
		if (!isEpisodeDataLoaded) {
			return;
		}
		SaveData save = new SaveData();
		save.episodeData = episodeData;
		save.dailyData = dailyData;
		save.characterData = characterData;
		File.WriteAllText(SavePath, JsonConvert.SerializeObject(save));
	}

	// Keeps the best stars of the stage, opens the next one and credits the stars gained over the old best.
	// Returns the stars credited; rewardGold gets the gold earned (none for a stage).
	public int GameClear(int ep, int stage, int star, out int rewardGold) {
		rewardGold = 0;
		int[] stars = episodeData.data[ep - 1].star;
		int before = Mathf.Max(stars[stage - 1], 0);
		int reward = Mathf.Max(star - before, 0);
		stars[stage - 1] = Mathf.Max(stars[stage - 1], star);
		if (stage < STAGES && stars[stage] < 0) {
			stars[stage] = 0;
		}
		SaveAllData();
		if (reward > 0) {
			WealthManager.Instance.AddGem(reward);
		}
		return reward;
	}
}
