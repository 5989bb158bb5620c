public class EpisodeData {
	public EpisodeInfo[] data;
}

public class EpisodeInfo {
	public bool opened;
	public int[] star;		// per stage: -1 locked, 0 open, 1-3 cleared

	public bool Cleared() {
		return false;
	}
}
