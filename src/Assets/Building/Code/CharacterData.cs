public class CharacterData {
	public bool[] own;

	// Only the first detective is owned at the start.
	public CharacterData() {
		own = new bool[24];
		own[0] = true;
	}

	public void BuyCharacter(int index, int price) {
	}
}
