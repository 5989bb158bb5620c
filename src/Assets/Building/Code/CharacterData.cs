public class CharacterData {
	public bool[] own;

	// Only the first detective is owned at the start.
	public CharacterData() {
		own = new bool[24];
		own[0] = true;
	}

	// Owns the detective if the stars pay for it.
	public void BuyCharacter(int index, int price) {
		if (WealthManager.Instance.SpendGem(price)) {
			own[index] = true;
			DataManager.Instance.SaveAllData();
		}
	}
}
