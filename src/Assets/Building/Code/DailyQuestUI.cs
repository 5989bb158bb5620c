/*
 * Shows the daily quest popup with four rows, from easy to hell, and starts the chosen quest. Row
 * 0 is always available; rows 1 to 3 open once the episode data entries listed in epNum are
 * cleared. Init lays out each row as either a difficulty label with its star reward or a countdown
 * from GetTimeDiff. Update refreshes the countdowns every frame once the data has loaded and calls
 * Init when a row is playable. OnQuestButtonClick checks the same unlock and playability rules
 * before starting a quest and clearing the close controls.
 */
using UnityEngine;

public class DailyQuestUI : MonoBehaviour {
	public UIButton closingButton;
	public UIEventTrigger closingTrigger;

	/// <summary>
	/// Indexed in step with epNum, starsTotal and diffi, which hold four entries each, so the grid
	/// must have at most four rows.
	/// </summary>
	public GameObject[] buttonGrid;

	/// <summary>
	/// Episode data index whose Cleared() unlocks each row. Entry 0 is never read, because the
	/// unlock loop starts at row 1.
	/// </summary>
	private int[] epNum = new int[4]
	{
		0,
		2,
		7,
		9
	};

	private int[] starsTotal = new int[4]
	{
		5,
		11,
		22,
		33
	};

	private string[] diffi = new string[4] { "EASY", "NORMAL", "HARD", "HELL" };

	/// <summary>
	/// Removes every close handler so the popup cannot be dismissed once a quest has been started
	/// from it.
	/// </summary>
	void NoClosing()
	{
		closingButton.onClick.Clear();
		closingTrigger.onClick.Clear();
	}

	public void Init()
	{
		EpisodeData epData = DataManager.Instance.episodeData;
		DailyQuestData data = DataManager.Instance.dailyData;

		#region First
		// Row 0 has no Locked or Unlocked children, so its label and star sit directly under the
		// button.
		if (data.CanQuestPlay(0))
		{
			UILabel star = buttonGrid[0].transform.Find("star/text").GetComponent<UILabel>();
			star.text = "+" + starsTotal[0];

			UILabel lbl = buttonGrid[0].transform.Find("Label").GetComponent<UILabel>();
			lbl.text = diffi[0];
			lbl.alignment = NGUIText.Alignment.Left;

			buttonGrid[0].transform.Find("star").gameObject.SetActive(true);
		}
		else
		{
			int h, m, s;
			data.GetTimeDiff(0, out h, out m, out s);

			UILabel lbl = buttonGrid[0].transform.Find("Label").GetComponent<UILabel>();
			// D2 pads each part to two digits: 1 h 5 m 9 s becomes "01:05:09".
			lbl.text = h.ToString("D2") + ":" + m.ToString("D2") + ":" + s.ToString("D2");
			lbl.alignment = NGUIText.Alignment.Center;

			buttonGrid[0].transform.Find("star").gameObject.SetActive(false);
		}
		#endregion


		for (int i = 1; i < buttonGrid.Length; i++)
		{
			// Shows either the Unlocked or the Locked child. The label and star are set only
			// inside Unlocked.
			bool unlockNext = epData.data[epNum[i]].Cleared();

			buttonGrid[i].transform.Find("Unlocked").gameObject.SetActive(unlockNext);
			buttonGrid[i].transform.Find("Locked").gameObject.SetActive(!unlockNext);

			if (unlockNext)
			{
				buttonGrid[i].transform.Find("Unlocked/star").gameObject.SetActive(true);

				UILabel star = buttonGrid[i].transform.Find("Unlocked/star/text").GetComponent<UILabel>();
				star.text = "+" + starsTotal[i];

				if (data.CanQuestPlay(i))
				{
					UILabel lbl = buttonGrid[i].transform.Find("Unlocked/Label").GetComponent<UILabel>();
					lbl.text = diffi[i];
					lbl.alignment = NGUIText.Alignment.Left;
				}
				else
				{
					int h, m, s;
					data.GetTimeDiff(i, out h, out m, out s);

					UILabel lbl = buttonGrid[i].transform.Find("Unlocked/Label").GetComponent<UILabel>();
					lbl.text = h.ToString("D2") + ":" + m.ToString("D2") + ":" + s.ToString("D2");
					lbl.alignment = NGUIText.Alignment.Center;

					buttonGrid[i].transform.Find("Unlocked/star").gameObject.SetActive(false);
				}
			}
		}
	}

	void Start()
	{
		Init();
	}

	/// <summary>
	/// Does nothing until the daily data reports LoadDone. After that, any playable row triggers a
	/// full Init, which can happen for several rows in the same frame.
	/// </summary>
	void Update()
	{
		DailyQuestData data = DataManager.Instance.dailyData;

		if (!data.LoadDone)
			return;

		int h, m, s;

		if (!data.CanQuestPlay(0))
		{
			data.GetTimeDiff(0, out h, out m, out s);

			UILabel lbl = buttonGrid[0].transform.Find("Label").GetComponent<UILabel>();
			lbl.text = h.ToString("D2") + ":" + m.ToString("D2") + ":" + s.ToString("D2");
			lbl.alignment = NGUIText.Alignment.Center;
		}
		else
		{
			Init();
		}

		for (int i = 1; i < buttonGrid.Length; i++)
		{
			// This check does not test the unlock state, so a locked row's hidden Unlocked label
			// is still updated.
			if (!data.CanQuestPlay(i))
			{
				data.GetTimeDiff(i, out h, out m, out s);

				UILabel lbl = buttonGrid[i].transform.Find("Unlocked/Label").GetComponent<UILabel>();
				lbl.text = h.ToString("D2") + ":" + m.ToString("D2") + ":" + s.ToString("D2");
				lbl.alignment = NGUIText.Alignment.Center;

				buttonGrid[i].transform.Find("Unlocked/star").gameObject.SetActive(false);
			}
			else
			{
				Init();
			}
		}
	}



	/// <summary>
	/// Hands the difficulty to DailyQuestManager; the button methods below map rows 0 to 3 to EASY
	/// through HELL.
	/// </summary>
	public void StartQuest(DIFFICULTY difficulty)
	{
		DailyQuestManager.Instance.StartDailyQuest(difficulty);
	}

	/// <summary>
	/// A quest starts only if its row is unlocked and CanQuestPlay allows it. SaveAllData runs on
	/// every click that reaches the end, even when nothing started.
	/// </summary>
	public void OnQuestButtonClick(GameObject sender)
	{
		EpisodeData epData = DataManager.Instance.episodeData;
		DailyQuestData data = DataManager.Instance.dailyData;

		if (sender == buttonGrid[0])
		{
			if (data.CanQuestPlay(0))
			{
				// Only the easy row stores clearTime[0] as text in timeString[0] before starting.
				data.timeString[0] = data.clearTime[0].ToString();
				EasyButton();
				NoClosing();
			}
		}
		else if (sender == buttonGrid[1])
		{
			if (!epData.data[2].Cleared())
				return;

			if (data.CanQuestPlay(1))
			{
				NormalButton();
				NoClosing();
			}
		}
		else if (sender == buttonGrid[2])
		{
			if (!epData.data[7].Cleared())
				return;

			if (data.CanQuestPlay(2))
			{
				HardButton();
				NoClosing();
			}
		}
		else if (sender == buttonGrid[3])
		{
			if (!epData.data[9].Cleared())
				return;

			if (data.CanQuestPlay(3))
			{
				HellButton();
				NoClosing();
			}
		}

		DataManager.Instance.SaveAllData();
	}

	public void EasyButton()
	{
		StartQuest(DIFFICULTY.EASY);
	}

	public void NormalButton()
	{
		StartQuest(DIFFICULTY.NORMAL);
	}

	public void HardButton()
	{
		StartQuest(DIFFICULTY.HARD);
	}
	
	public void HellButton()
	{
		StartQuest(DIFFICULTY.HELL);
	}
}
