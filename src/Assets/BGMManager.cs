using UnityEngine;

// Members only: music playback comes with the gameplay jobs.
public class BGMManager : Singleton<BGMManager> {
	public enum BGM_TYPE {
		NORMAL,
		PREMIUM,
		DAILY,
		CLEAR,
		FAIL,
	}

	public void PlayAudio(BGM_TYPE type) {
	}
}
