using System;

public class DailyQuestData {
	public DateTime[] clearTime = new DateTime[4];
	public string[] timeString = new string[4];		// saved form of clearTime
	public int[] starGet = new int[4];
	public bool LoadDone;

	public const int COOLDOWN_HOURS = 24;

	// Never cleared, or cleared COOLDOWN_HOURS ago or more.
	public bool CanQuestPlay(int index) {
		return DateTime.Now >= clearTime[index].AddHours(COOLDOWN_HOURS);
	}

	// Time left until the quest can be played again.
	public void GetTimeDiff(int index, out int hour, out int minute, out int second) {
		TimeSpan left = clearTime[index].AddHours(COOLDOWN_HOURS) - DateTime.Now;
		if (left < TimeSpan.Zero) {
			left = TimeSpan.Zero;
		}
		hour = (int)left.TotalHours;
		minute = left.Minutes;
		second = left.Seconds;
	}
}
