using System.Collections;
using UnityEngine;

// Overview of the whole big maze before play; then the play camera takes over and the countdown starts.
public class BigMapObservingCamera : MonoBehaviour {
	public float observeTime = 2f;

	public void Init() {
		gameObject.SetActive(true);
		Singleton<GameManager>.Instance.gameCamera.gameObject.SetActive(false);
		StartCoroutine(Observe());
	}

	IEnumerator Observe() {
		yield return new WaitForSeconds(observeTime);
		Singleton<GameManager>.Instance.gameCamera.gameObject.SetActive(true);
		Singleton<GameManager>.Instance.countdown.Init();
		gameObject.SetActive(false);
	}
}
