using UnityEngine;

// Bomb item: removes the walls around a block. Members only for now.
public class Bomb : MonoBehaviour {
	public void SetSize(int size) {
	}

	// Called by name through an EventDelegate (GameManager.PlaceBomb).
	public void PlaceBomb(MazeBlockBehavior block) {
	}
}
