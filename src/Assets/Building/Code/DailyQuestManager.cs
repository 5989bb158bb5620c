using UnityEngine;

public class DailyQuestManager : Singleton<DailyQuestManager>
{
	public bool isDaily = false;
	public DIFFICULTY difficulty;
	public bool backFromDaily = false;

	public void StartDailyQuest(DIFFICULTY difficulty)
	{
		isDaily = true;
		this.difficulty = difficulty;
		STM.I.PopupEyecatch(GameObject.Find("panel_팝업영역").transform, true, "game_scene");
	}

	public void DailyQuestEnd()
	{
		isDaily = false;
	}

	public int GetReward(int starGet, out int bonus)
	{
		DailyQuestData data = Singleton<DataManager>.Instance.dailyData;
		switch (difficulty)
		{
			case DIFFICULTY.EASY:
				data.starGet[0] = starGet;
				bonus = 2;
				return starGet;
			case DIFFICULTY.NORMAL:
				data.starGet[1] = starGet;
				bonus = 8;
				return starGet;
			case DIFFICULTY.HARD:
				data.starGet[2] = starGet;
				bonus = 19;
				return starGet;
			case DIFFICULTY.HELL:
				data.starGet[3] = starGet;
				bonus = 30;
				return starGet;
		}
		bonus = 0;
		return 0;
	}
}
