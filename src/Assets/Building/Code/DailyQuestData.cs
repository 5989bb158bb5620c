using System;

public class DailyQuestData {
	public DateTime[] clearTime;
	public string[] timeString;		// saved form of clearTime
	public int[] starGet;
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
