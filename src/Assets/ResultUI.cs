using UnityEngine;

// Result screen (object named "ResultUI"). Members only for now.
public class ResultUI : MonoBehaviour {
	public void ShowClear(int star, int reward, int gold) {
	}

	public void ShowFail() {
	}
}
