// Names are persisted in the offline queue (AchievementValue.Serialize / Parse).
public enum AchievementChangeType {
	Set,
	Add,
	Complete,
	Reveal,
	Unlock,
}
