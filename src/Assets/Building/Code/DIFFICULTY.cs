// Names are shown as labels (ToString).
public enum DIFFICULTY
{
	EASY,
	NORMAL,
	HARD,
	HELL,
}
