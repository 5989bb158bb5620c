public class CharacterData {
	public bool[] own;

	public void BuyCharacter(int index, int price) {
	}
}
