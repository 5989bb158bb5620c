/*
 * Queues achievement changes and best leaderboard scores, persists them as text through Net_ST.I,
 * and later replays them through virtual platform hooks. Load must run before the save, check and
 * flush methods, since it creates the collections they use. Each queue is rewritten after every
 * change, as '^'-joined segments of "key,Type,value" or "key,score". FlushSavedValuesMap drains
 * both queues into hooks that subclasses override, and the Process coroutines turn callback-style
 * UI hooks into waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameSupportBase {
	private const string AchievementSaveListKey = "AchievementSaveListKey";
	private List<AchievementValue> _achievementSaveList;
	
	private const string LeaderboardSaveMapKey = "LeaderboardSaveMapKey";
	private Dictionary<string, long> _leaderboardSaveMap;

	private const string AchievementClearMapKey = "AchievementClearMapKey";
	private HashSet<string> _achievementClearMap;

	public void Load() {
		LoadAchievements();
		LoadAchievementClearMap();
		LoadLeaderboards();
	}

	private void LoadAchievements() {
		_achievementSaveList = new List<AchievementValue>();
		var savedJson = Net_ST.I.LOADTEXT(AchievementSaveListKey, string.Empty);
		if (string.IsNullOrEmpty(savedJson)) {
			return;
		}

		var items = savedJson.Split('^');
		// One empty segment, for example from a trailing '^', discards the whole stored list, not
		// just that entry.
		if (items.Any(t => string.IsNullOrEmpty(t))) {
			return;
		}
		
		foreach (var t in items) {
			var data = AchievementValue.Parse(t);
			if (data != null) {
				_achievementSaveList.Add(data);
			}
		}
	}

	private void LoadAchievementClearMap() {
		_achievementClearMap = new HashSet<string>();
		var savedJson = Net_ST.I.LOADTEXT(AchievementClearMapKey, string.Empty);
		if (string.IsNullOrEmpty(savedJson)) {
			return;
		}

		var items = savedJson.Split('^');
		// Same all-or-nothing rule as LoadAchievements: any empty segment leaves the set empty.
		if (items.Any(string.IsNullOrEmpty)) {
			return;
		}

		foreach (var t in items) {
			if (string.IsNullOrEmpty(t)) {
				continue;
			}
			_achievementClearMap.Add(t);
		}
	}
	
	private void LoadLeaderboards() {
		_leaderboardSaveMap = new Dictionary<string, long>();
		var savedJson = Net_ST.I.LOADTEXT(LeaderboardSaveMapKey, string.Empty);
		if (string.IsNullOrEmpty(savedJson)) {
			return;
		}

		var items = savedJson.Split('^');
		if (items.Any(string.IsNullOrEmpty)) {
			return;
		}

		foreach (var t in items) {
			// Each segment needs a non-empty key and score; a bad number or a repeated key throws
			// and that segment is skipped, so the first entry for a key wins.
			var kv = t.Split(',');
			if (kv.Length < 2) {
				continue;
			}

			if (kv.Any(string.IsNullOrEmpty)) {
				continue;
			}

			try {
				_leaderboardSaveMap.Add(kv[0], long.Parse(kv[1]));
			} catch {
			}
		}
	}

	private void SaveAchievements() {
		// An empty queue is stored as an empty string, which the loader reads back as no entries.
		if (_achievementSaveList.Count == 0) {
			Net_ST.I.SAVETEXT(AchievementSaveListKey, string.Empty);
			Debug.Log("Test: 업적을 저장: 비워짐");
			return;
		}
		
		var serialized = _achievementSaveList.Select(p => p.Serialize()).ToArray();
		var joined = string.Join("^", serialized);
		Net_ST.I.SAVETEXT(AchievementSaveListKey, joined);
		Debug.Log("Test: 업적을 저장: " + joined);
	}
	
	private void SaveLeaderboards() {
		if (_leaderboardSaveMap.Count == 0) {
			Net_ST.I.SAVETEXT(LeaderboardSaveMapKey, string.Empty);
			Debug.Log("Test: 리더보드를 저장: 비워짐");
			return;
		}
		
		var serialized = _leaderboardSaveMap.Select(p => string.Format("{0},{1}", p.Key, p.Value)).ToArray();
		var joined = string.Join("^", serialized);
		Net_ST.I.SAVETEXT(LeaderboardSaveMapKey, joined);
		Debug.Log("Test: 리더보드를 저장: " + joined);
	}

	public bool CheckAchievementCleard(string key) {
		return _achievementClearMap.Contains(key);
	}

	protected void SaveAchievementValue(AchievementValue value) {
		_achievementSaveList.Add(value);
		SaveAchievements();
	}

	protected void SaveLeaderboardValue(string key, long value) {
		// Only a higher score replaces the stored one, e.g. 120 then 90 stays 120.
		if (_leaderboardSaveMap.ContainsKey(key)) {
			if (_leaderboardSaveMap[key] < value) {
				_leaderboardSaveMap[key] = value;
			}
		} else {
			_leaderboardSaveMap.Add(key, value);
		}
		SaveLeaderboards();
	}

	public void FlushSavedValuesMap() {
		try {
			// Walks backwards, removing each entry before replaying it, so indices stay valid and
			// an entry whose replay throws is not retried; lower-index entries stay queued and the
			// finally block saves them.
			for (var i = _achievementSaveList.Count - 1; i >= 0; i--) {
				var data = _achievementSaveList[i];
				_achievementSaveList.RemoveAt(i);
				Debug.Log("Test: 업적로드: " + data.Key + ", " + data.Value);
				SetAchievementValue(data);
			}
		} catch (Exception e) {
			Debug.LogWarning("Test: 업적로드 실패: " + e);
		} finally {
			SaveAchievements();
		}

		try {
			var map = _leaderboardSaveMap;
			// Swapping in an empty map first means every entry leaves the queue even if reporting
			// throws partway.
			_leaderboardSaveMap = new Dictionary<string, long>();

			foreach (var node in map) {
				Debug.Log("Test: 리더보드로드: " + node.Key + ", " + node.Value);
				ReportLeaderboardScore(node.Key, node.Value);
			}
		} catch (Exception e) {
			Debug.LogWarning("Test: 리더보드로드 실패: " + e);
		} finally {
			SaveLeaderboards();
		}
	}

	/// <summary>
	/// Set and Complete reach the virtual hooks; Add, Reveal and Unlock do nothing; any other value
	/// throws.
	/// </summary>
	public void SetAchievementValue(AchievementValue achievementValue) {
		switch (achievementValue.Type) {
			case AchievementChangeType.Set:
				SetAchievementValue(achievementValue.Key, achievementValue.Value);
				break;
			case AchievementChangeType.Add:
				break;
			case AchievementChangeType.Complete:
				SetAchievementComplete(achievementValue.Key);
				break;
			case AchievementChangeType.Reveal:
				break;
			case AchievementChangeType.Unlock:
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	public virtual void SetAchievementValue(string key, int value) {
	}

	public virtual void SetAchievementComplete(string key) {
	}

	public virtual void ShowAchievementsUi(Action<bool> resultAction = null) {
	}
	
	/// <summary>
	/// Yields each frame until the override invokes the callback, then forwards the result; it
	/// waits indefinitely if the callback never runs.
	/// </summary>
	public IEnumerator ProcessShowAchievementsUi(Action<bool> resultAction = null) {
		bool? isSuccess = null;
		ShowAchievementsUi(result => {
			isSuccess = result;
		});

		while (!isSuccess.HasValue) {
			yield return null;
		}

		if (resultAction != null) {
			resultAction(isSuccess.Value);
		}
	}
	
	public virtual void ReportLeaderboardScore(string key, long value) {
	}

	public virtual void ShowLeaderboardUi(string key, Action<bool> resultAction = null) {
	}
	
	public IEnumerator ProcessShowLeaderboardUi(string key, Action<bool> resultAction = null) {
		bool? isSuccess = null;
		ShowLeaderboardUi(key, result => {
			isSuccess = result;
		});

		while (!isSuccess.HasValue) {
			yield return null;
		}

		if (resultAction != null) {
			resultAction(isSuccess.Value);
		}
	}
}
