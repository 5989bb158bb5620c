public enum WALL {
	OFF,
	ON,
}
