using UnityEngine;

// Play camera; follows the player on a big map. Members only for now.
public class CharacterCamera : MonoBehaviour {
	public bool isBigMap;
}
