public class EpisodeData {
	public EpisodeInfo[] data;
}

public class EpisodeInfo {
	public bool opened;
	public int[] star;		// per stage: -1 locked, 0 open, 1-3 cleared

	// Every stage of the episode cleared.
	public bool Cleared() {
		for (int i = 0; i < star.Length; i++) {
			if (star[i] < 1) {
				return false;
			}
		}
		return true;
	}
}
