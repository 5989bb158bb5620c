/// <summary>
/// Links an internal leaderboard key to per-platform leaderboard identifiers.
/// </summary>
public class LeaderboardTemplate {
	public string Key;
	public string GoogleId;
	public string GameCenterId;
}
