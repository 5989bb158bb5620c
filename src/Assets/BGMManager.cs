using UnityEngine;

// Background music: one clip per type on an AudioSource, played only while the BGM option is on.
public class BGMManager : Singleton<BGMManager> {
	public enum BGM_TYPE {
		NORMAL,
		PREMIUM,
		DAILY,
		CLEAR,
		FAIL,
	}

	public AudioSource source;
	public AudioClip[] clips;		// indexed by BGM_TYPE

	public void PlayAudio(BGM_TYPE type) {
		if (source == null) {
			return;
		}
		source.clip = clips != null && (int)type < clips.Length ? clips[(int)type] : null;
		source.loop = type != BGM_TYPE.CLEAR && type != BGM_TYPE.FAIL;
		if (STD.I.OPTION_BGM && source.clip != null) {
			source.Play();
		} else {
			source.Stop();
		}
	}
}
