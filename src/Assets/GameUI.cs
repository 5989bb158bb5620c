using System.Collections.Generic;
using UnityEngine;

// In-game HUD root: the item buttons (Items/Hint, Items/Bomb, Items/Tail) and the pause button.
public class GameUI : MonoBehaviour {
	public PlayerControl player;

	const int hintBase = 5;		// cells shown by the hint, plus the detective's hintBlock
	const float tailBase = 5f;	// seconds the footsteps show, plus the detective's tailTime

	List<MazeBlockBehavior> hinted = new List<MazeBlockBehavior>();
	float tailLeft;

	bool Playing {
		get { return GameManager.Instance.gameStarted && !GameManager.Instance.isPaused; }
	}

	// The way from the detective toward the exit, for hintBlock cells, while the hint camera is on.
	public void OnHint() {
		if (!Playing || !Singleton<TutorialManager>.Instance.Act(TutorialManager.TUTORIAL_STATE.HINT)) {
			return;
		}
		HideHint();
		List<MazeBlockBehavior> way = WayToExit(player.CurrentBlock);
		int count = Mathf.Min(way.Count - 1, hintBase + GameManager.Instance.character.hintBlock);
		for (int i = 0; i < count; i++) {
			way[i].hintDirection = DirectionTo(way[i], way[i + 1]);
			way[i].ShowHint(true, way[i].hintDirection);
			hinted.Add(way[i]);
		}
		GameManager.Instance.hintElapsed = 0;
	}

	// A bomb on the detective's cell opens the walls around it.
	public void OnBomb() {
		if (!Playing || player.onMove || !Singleton<TutorialManager>.Instance.Act(TutorialManager.TUTORIAL_STATE.BOMB)) {
			return;
		}
		GameManager.Instance.PlaceBomb(player.CurrentBlock, 0);
	}

	// The footsteps of the way walked so far.
	public void OnTail() {
		if (!Playing || !Singleton<TutorialManager>.Instance.Act(TutorialManager.TUTORIAL_STATE.TRACE)) {
			return;
		}
		foreach (MazeBlockBehavior b in player.Tail) {
			if (b != null) {
				b.ShowStep(true);
			}
		}
		tailLeft = tailBase + GameManager.Instance.character.tailTime;
	}

	public void OnPause() {
		if (Playing) {
			GameManager.Instance.ShowPauseUI();
		}
	}

	void Update() {
		if (hinted.Count > 0 && !GameManager.Instance.hintCamera.activeSelf) {
			HideHint();
		}
		if (tailLeft > 0 && Playing) {
			tailLeft -= Time.deltaTime;
			if (tailLeft <= 0) {
				foreach (MazeBlockBehavior b in player.Tail) {
					if (b != null) {
						b.ShowStep(false);
					}
				}
			}
		}
	}

	void HideHint() {
		foreach (MazeBlockBehavior b in hinted) {
			if (b != null) {
				b.ShowHint(false, b.hintDirection);
			}
		}
		hinted.Clear();
	}

	// Shortest way over the open walls (the bomb may have opened some) from a cell to the exit, both included.
	List<MazeBlockBehavior> WayToExit(MazeBlockBehavior from) {
		Maze maze = Singleton<MazeLoader>.Instance.CurrentMaze;
		MazeBlockBehavior exit = Singleton<MazeLoader>.Instance.mappedObject[maze.EndX][maze.EndY];
		Dictionary<MazeBlockBehavior, MazeBlockBehavior> came = new Dictionary<MazeBlockBehavior, MazeBlockBehavior>();
		Queue<MazeBlockBehavior> todo = new Queue<MazeBlockBehavior>();
		came[from] = null;
		todo.Enqueue(from);
		while (todo.Count > 0 && !came.ContainsKey(exit)) {
			MazeBlockBehavior b = todo.Dequeue();
			for (int d = 0; d < 4; d++) {
				MazeBlockBehavior n = PlayerControl.Next(b, (DIRECTION)d);
				if (n != null && !came.ContainsKey(n)) {
					came[n] = b;
					todo.Enqueue(n);
				}
			}
		}
		List<MazeBlockBehavior> way = new List<MazeBlockBehavior>();
		for (MazeBlockBehavior b = came.ContainsKey(exit) ? exit : null; b != null; b = came[b]) {
			way.Insert(0, b);
		}
		return way;
	}

	static DIRECTION DirectionTo(MazeBlockBehavior a, MazeBlockBehavior b) {
		for (int d = 0; d < 4; d++) {
			if (PlayerControl.Next(a, (DIRECTION)d) == b) {
				return (DIRECTION)d;
			}
		}
		return DIRECTION.CHOICE;
	}
}
