/*
 * Shows this object's sprite and label as a badge while any unlocked daily quest can be played,
 * and hides them otherwise. Update fetches the daily data and then the episode data on separate
 * frames before it starts checking.
 */
using UnityEngine;

public class DailyNew : MonoBehaviour {

	private DailyQuestData data = null;
	private EpisodeData epData = null;
	public UILabel label;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (data == null)
		{
			data = DataManager.Instance.dailyData;
		}
		else if (epData == null)
		{
			epData = DataManager.Instance.episodeData;
		}
		else
		{
			// Quest 0 is always counted, and each cleared entry among 2, 7 and 9 adds the next
			// one. With 2 and 7 cleared, quests 0 to 2 are checked.
			int count = 1;

			if (epData.data[2].Cleared())
				count++;
			if (epData.data[7].Cleared())
				count++;
			if (epData.data[9].Cleared())
				count++;

			for (int i = 0; i < count; ++i)
			{
				if (data.CanQuestPlay(i))
				{
					gameObject.GetComponent<UISprite>().enabled = true;
					label.enabled = true;

					break;
				}
				else if (i == count - 1)
				{
					gameObject.GetComponent<UISprite>().enabled = false;
					label.enabled = false;
				}
			}
		}
	}
}
