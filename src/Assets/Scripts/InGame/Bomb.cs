using UnityEngine;

// Bomb item: blasts on a block and opens the walls around it (the detective's bombSize widens the blast).
public class Bomb : MonoBehaviour {
	public UISprite sprite;
	public float lifeTime = 0.6f;

	public void SetSize(int size) {
		sprite.width = size;
		sprite.height = size;
	}

	// Called by name through an EventDelegate (GameManager.PlaceBomb).
	public void PlaceBomb(MazeBlockBehavior block) {
		transform.localPosition = block.transform.localPosition;
		MazeBlockBehavior[][] map = Singleton<MazeLoader>.Instance.mappedObject;
		int r = Singleton<GameManager>.Instance.character.bombSize;
		for (int x = 0; x < map.Length; x++) {
			for (int y = 0; y < map[x].Length; y++) {
				if (map[x][y] != block) {
					continue;
				}
				for (int i = Mathf.Max(x - r, 0); i <= Mathf.Min(x + r, map.Length - 1); i++) {
					for (int j = Mathf.Max(y - r, 0); j <= Mathf.Min(y + r, map[i].Length - 1); j++) {
						Open(map[i][j]);
					}
				}
			}
		}
		Destroy(gameObject, lifeTime);
	}

	// Opens the walls between a block and its neighbours; the maze's outer walls stay.
	static void Open(MazeBlockBehavior b) {
		if (b.TopBlock != null) {
			b.wallTop = false;
			b.TopBlock.wallBottom = false;
			Hide(b.top);
			Hide(b.TopBlock.bottom);
		}
		if (b.BottomBlock != null) {
			b.wallBottom = false;
			b.BottomBlock.wallTop = false;
			Hide(b.bottom);
			Hide(b.BottomBlock.top);
		}
		if (b.LeftBlock != null) {
			b.wallLeft = false;
			b.LeftBlock.wallRight = false;
			Hide(b.left);
			Hide(b.LeftBlock.right);
		}
		if (b.RightBlock != null) {
			b.wallRight = false;
			b.RightBlock.wallLeft = false;
			Hide(b.right);
			Hide(b.RightBlock.left);
		}
	}

	static void Hide(UISprite wall) {
		if (wall != null) {
			wall.gameObject.SetActive(false);
		}
	}
}
