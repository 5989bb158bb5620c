using UnityEngine;

// The detective on the maze (object tagged "Player").
// Members only: moving, the trace and the wall checks come with the gameplay jobs.
public class PlayerControl : MonoBehaviour {
	public UI2DSprite character;
	public TweenPosition tween;

	public DIRECTION movingDirection = DIRECTION.CHOICE;
	public bool onMove;

	public void SetPosition(MazeBlockBehavior block) {
	}

	public void ResetToInitial() {
	}

	public void ResetTailList() {
	}

	public void SetSize(int size) {
	}
}
