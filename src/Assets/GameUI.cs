using UnityEngine;

// In-game HUD root.
public class GameUI : MonoBehaviour {
}
