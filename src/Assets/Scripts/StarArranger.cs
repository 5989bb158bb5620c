/*
 * Places two star markers on a bar between the left and right widgets and swaps each to a second
 * sprite once the moves or time used pass its threshold. Update repositions them every frame
 * through ArrangeStar, then picks each sprite once the game has started.
 */
using UnityEngine;

public class StarArranger : MonoBehaviour {
	public UIWidget right;
	public UIWidget left;
	public UISprite[] stars;
	GameManager man;
	
	/// <summary>
	/// Marker offsets are fractions of the bar width, measured leftward from the right widget.
	/// </summary>
	public void ArrangeStar(){
		float widthSize = right.transform.localPosition.x - left.transform.localPosition.x;
		if (man == null)
			man = Singleton<GameManager>.Instance;

		if (man.IsMoveMode) {
			int three = man.moveTotal - 12;
			int two = man.moveTotal - 6;
			// A moveTotal of 30 gives thresholds 18 and 24, placing the markers 0.6 and 0.8 of the
			// width from the right.
			float star3 = widthSize * ((float)three / (float)man.moveTotal);
			float star2 = widthSize * ((float)two / (float)man.moveTotal);

			float leftY = left.transform.localPosition.y;
			float rightX = right.transform.localPosition.x;

			stars[0].transform.localPosition = new Vector3(rightX - star3, leftY, 0);
			stars[1].transform.localPosition = new Vector3(rightX - star2, leftY, 0);

		} else {
			float star3 = (man.timeTotal - man.character.additionalTime);
			// star2 and star1 are 40% and 70% of the total minus the bonus; a total of 60 with a
			// bonus of 10 gives 50, 20 and 35.
			float star2 = (star3 - (star3 * 0.6f));
			float star1= (star3 - (star3 * 0.3f));
			float star2f = widthSize * (star2 / star3);
			float star1f = widthSize * (star1 / star3);
			float leftY = left.transform.localPosition.y;
			float rightX = right.transform.localPosition.x;
			stars[0].transform.localPosition = new Vector3(rightX - star2f, leftY, 0);
			stars[1].transform.localPosition = new Vector3(rightX - star1f, leftY, 0);
		}
		// Both reset to the first sprite; Update re-chooses them once the game starts.
		stars [0].spriteName = "icon_star_01";
		stars [1].spriteName = "icon_star_01";
	}
	void Update(){
		if (man == null)
			man = Singleton<GameManager>.Instance;
		ArrangeStar ();
		if (man.gameStarted == false)
			return;

		if (man.IsMoveMode) {
			int three = man.moveTotal - 12;
			int two = man.moveTotal - 6;
			if(man.moveUsed > three)
				stars[0].spriteName ="icon_star_02";
			else
				stars [0].spriteName = "icon_star_01";
			if(man.moveUsed > two)
				stars[1].spriteName ="icon_star_02";
			else
				stars [1].spriteName = "icon_star_01";
		} else {
			float star3 = (man.timeTotal - man.character.additionalTime);
			float star2 = (star3 - (star3 * 0.6f));
			float star1= (star3 - (star3 * 0.3f));

			// A marker swaps once elapsed time minus the bonus reaches its threshold, 20 for the
			// first marker in the example above.
			if (man.timeElapsed - Singleton<GameManager>.Instance.character.additionalTime < star2)
				stars [0].spriteName = "icon_star_01";
			else
				stars[0].spriteName ="icon_star_02";

			if (man.timeElapsed - Singleton<GameManager>.Instance.character.additionalTime < star1)
				stars [1].spriteName = "icon_star_01";
			else
				stars[1].spriteName ="icon_star_02";
		}
	}
}
