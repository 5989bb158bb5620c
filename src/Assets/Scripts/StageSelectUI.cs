using UnityEngine;

// Stage list of an episode (object named "StageSelectUI"). Members only for now.
public class StageSelectUI : MonoBehaviour {
	public void init(int ep) {
	}

	public void TurnOn() {
	}

	public void TurnOff() {
	}
}
