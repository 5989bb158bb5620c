using UnityEngine;

// Members only: spending stars comes with the gameplay jobs.
public class WealthManager : Singleton<WealthManager> {
	public bool SpendGem(int amount) {
		return false;
	}
}
