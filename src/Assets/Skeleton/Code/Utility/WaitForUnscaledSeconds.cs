using UnityEngine;

// Waits the given seconds of real time (not slowed or stopped by Time.timeScale).
public sealed class WaitForUnscaledSeconds : CustomYieldInstruction {
	private readonly float _endTime;

	public WaitForUnscaledSeconds(float seconds) {
		_endTime = Time.realtimeSinceStartup + seconds;
	}

	public override bool keepWaiting {
		get { return Time.realtimeSinceStartup < _endTime; }
	}
}
