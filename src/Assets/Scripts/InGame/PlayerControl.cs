using System.Collections.Generic;
using UnityEngine;

// The detective on the maze (object tagged "Player", with the collider that meets the exit door's).
// A swipe or an arrow key is one move: the detective runs cell by cell along the corridor to the next junction.
public class PlayerControl : MonoBehaviour {
	public UI2DSprite character;
	public TweenPosition tween;
	public BoxCollider body;

	public DIRECTION movingDirection = DIRECTION.CHOICE;
	public bool onMove;

	const float minSwipe = 50f;

	MazeBlockBehavior current;
	MazeBlockBehavior next;
	List<MazeBlockBehavior> tail = new List<MazeBlockBehavior>();
	Vector3 pressPosition;
	bool pressed;

	public MazeBlockBehavior CurrentBlock {
		get { return current; }
	}

	// Cells walked out of, each with its stepDirection.
	public List<MazeBlockBehavior> Tail {
		get { return tail; }
	}

	public void SetPosition(MazeBlockBehavior block) {
		current = block;
		transform.localPosition = block.transform.localPosition;
	}

	public void ResetToInitial() {
		tween.enabled = false;
		movingDirection = DIRECTION.CHOICE;
		onMove = false;
		pressed = false;
	}

	public void ResetTailList() {
		tail.Clear();
	}

	public void SetSize(int size) {
		character.width = (int)(size * 0.8f);
		character.height = (int)(size * 0.8f);
		body.size = new Vector3(size * 0.5f, size * 0.5f, 1);
	}

	// The neighbour through an open wall, else null.
	public static MazeBlockBehavior Next(MazeBlockBehavior block, DIRECTION dir) {
		switch (dir) {
			case DIRECTION.UP: return block.wallTop ? null : block.TopBlock;
			case DIRECTION.DOWN: return block.wallBottom ? null : block.BottomBlock;
			case DIRECTION.LEFT: return block.wallLeft ? null : block.LeftBlock;
			case DIRECTION.RIGHT: return block.wallRight ? null : block.RightBlock;
		}
		return null;
	}

	void Update() {
		DIRECTION swipe = ReadInput();
		if (onMove) {
			if (!tween.enabled) {
				Arrive();
			}
			return;
		}
		GameManager manager = Singleton<GameManager>.Instance;
		if (!manager.gameStarted || manager.isPaused || current == null) {
			return;
		}
		Singleton<TutorialManager>.Instance.ShowWhatToDo();
		if (swipe != DIRECTION.CHOICE) {
			Move(swipe);
		}
	}

	DIRECTION ReadInput() {
		if (Input.GetKeyDown(KeyCode.UpArrow)) return DIRECTION.UP;
		if (Input.GetKeyDown(KeyCode.DownArrow)) return DIRECTION.DOWN;
		if (Input.GetKeyDown(KeyCode.LeftArrow)) return DIRECTION.LEFT;
		if (Input.GetKeyDown(KeyCode.RightArrow)) return DIRECTION.RIGHT;
		if (Input.GetMouseButtonDown(0)) {
			pressPosition = Input.mousePosition;
			pressed = true;
		}
		if (Input.GetMouseButtonUp(0) && pressed) {
			pressed = false;
			Vector3 d = Input.mousePosition - pressPosition;
			if (Mathf.Abs(d.x) < minSwipe && Mathf.Abs(d.y) < minSwipe) return DIRECTION.CHOICE;
			if (Mathf.Abs(d.x) > Mathf.Abs(d.y)) return d.x > 0 ? DIRECTION.RIGHT : DIRECTION.LEFT;
			return d.y > 0 ? DIRECTION.UP : DIRECTION.DOWN;
		}
		return DIRECTION.CHOICE;
	}

	// One move: the tutorial must allow it, the wall must be open and, on a move-limited stage, a move must be left.
	void Move(DIRECTION dir) {
		GameManager manager = Singleton<GameManager>.Instance;
		if (!Singleton<TutorialManager>.Instance.Act(SwipeState(dir))) {
			return;
		}
		if (Next(current, dir) == null) {
			return;
		}
		if (manager.IsMoveMode && manager.moveUsed >= manager.moveTotal) {
			return;
		}
		manager.moveUsed++;
		Step(dir);
	}

	void Step(DIRECTION dir) {
		next = Next(current, dir);
		current.stepDirection = dir;
		tail.Add(current);
		movingDirection = dir;
		onMove = true;
		tween.from = transform.localPosition;
		tween.to = next.transform.localPosition;
		tween.ResetToBeginning();
		tween.PlayForward();
	}

	// Goes on along the corridor; stops where the way forks or ends, or once the stage is over.
	void Arrive() {
		current = next;
		DIRECTION dir = current.NextDirection(movingDirection);
		if (dir == DIRECTION.CHOICE || Next(current, dir) == null || !Singleton<GameManager>.Instance.gameStarted) {
			movingDirection = DIRECTION.CHOICE;
			onMove = false;
			return;
		}
		Step(dir);
	}

	static TutorialManager.TUTORIAL_STATE SwipeState(DIRECTION dir) {
		switch (dir) {
			case DIRECTION.UP: return TutorialManager.TUTORIAL_STATE.U_SWIPE;
			case DIRECTION.DOWN: return TutorialManager.TUTORIAL_STATE.D_SWIPE;
			case DIRECTION.LEFT: return TutorialManager.TUTORIAL_STATE.L_SWIPE;
			default: return TutorialManager.TUTORIAL_STATE.R_SWIPE;
		}
	}
}
