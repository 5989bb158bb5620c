using UnityEngine;

// Overview of the whole big maze before play. Members only for now.
public class BigMapObservingCamera : MonoBehaviour {
	public void Init() {
	}
}
