using UnityEngine;

// Play camera; on a big map (several screens wide) it follows the player sideways, within the maze.
public class CharacterCamera : MonoBehaviour {
	public bool isBigMap;
	public Transform target;

	void LateUpdate() {
		if (!isBigMap || target == null) {
			return;
		}
		MazeLoader loader = Singleton<MazeLoader>.Instance;
		if (loader.CurrentMaze == null) {
			return;
		}
		float max = loader.blockSize * Mathf.Max(loader.CurrentMaze.Width - loader.CurrentMaze.Height, 0);
		transform.localPosition = new Vector3(Mathf.Clamp(target.localPosition.x, 0, max), 0, 0);
	}
}
