using System;

public class DailyQuestData {
	public DateTime[] clearTime = new DateTime[4];
	public string[] timeString = new string[4];		// saved form of clearTime
	public int[] starGet = new int[4];
	public bool LoadDone;

	public bool CanQuestPlay(int index) {
		return false;
	}

	// Time left until the quest can be played again.
	public void GetTimeDiff(int index, out int hour, out int minute, out int second) {
		hour = 0;
		minute = 0;
		second = 0;
	}
}
