using System.Collections.Generic;
using UnityEngine;

// The star balance (Net_ST.INVEN_GEM), saved as the private value "gem".
public class WealthManager : Singleton<WealthManager> {
	public bool SpendGem(int amount) {
		if (Net_ST.I.INVEN_GEM < amount) {
			return false;
		}
		SaveGem(Net_ST.I.INVEN_GEM - amount);
		return true;
	}

	public void AddGem(int amount) {
		SaveGem(Net_ST.I.INVEN_GEM + amount);
	}

	// OFF_Save sets INVEN_GEM at once, then uploads when online.
	void SaveGem(int gem) {
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("gem", gem.ToString());
		StartCoroutine(Net_ST.I.OFF_Save(data));
	}
}
