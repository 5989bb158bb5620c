/*
 * Sets up one episode tile in a selection list. InitializeEpisodeSelector maps a 1-based episode
 * number onto the saved episode data and labels the tile as a regular or premium episode. It picks
 * the lock state and background tint from whether the episode is opened and fully cleared, and
 * shows the count of leading starred stages. Lock records the state read by IsLocked, and
 * StageType is set by SetAsNormal or SetAsPremium as the last step.
 */
using UnityEngine;
using System.Globalization;

public class EpisodeSelector : MonoBehaviour {

	public enum STAGE_TYPE
	{
		NORMAL,
		PREMIUM
	}

	public UILabel episodeInfo;		// X / 80
	public GameObject Locked;
	public GameObject Unlocked;

	public UILabel price;

	public UISprite starIcon;
	public UILabel lockText;

	public UILabel episodeNumber;
	public UILabel epTitle;

	public UISprite bg;
	
	private int episode;
	private bool isLocked;

	private STAGE_TYPE type;
	public STAGE_TYPE StageType
	{
		get
		{
			return type;
		}
	}

	public bool IsLocked
	{
		get
		{
			return isLocked;
		}
	}
	
	public void InitializeEpisodeSelector(int ep, STAGE_TYPE type, string title)
	{
		// The data array is 0-based, so episode 1 reads index 0.
		episode = ep - 1;
		int cleard = CountCleared(episode);
		// Numbers above 10 are premium episodes, so ep 12 shows "Premium 02".
		if (ep > 10)
		{
			episodeNumber.text = "Premium " + (ep - 10).ToString("D2");
		}
		else
		{
			episodeNumber.text = "Episode " + ep.ToString("D2");
		}


		if (!DataManager.Instance.episodeData.data[episode].opened)
		{
			Lock(true);

			Color col = GetColor("3d4045");
			col.a = 0.6f;
			bg.color = col;
		}
		else
		{
			// A fully cleared episode gets a more opaque tint (0.9 against 0.6).
			if (cleard == DataManager.STAGES)
			{
				Lock(false);
				
				Color col = GetColor("e68c17");
				col.a = 0.9f;
				bg.color = col;
			}
			else
			{
				Lock(false);
				

				Color col = GetColor("e68c17");
				col.a = 0.6f;
				bg.color = col;
			}

		}

		epTitle.text = title;

		EpisodeInfo[] arr;

		arr = DataManager.Instance.episodeData.data;

		int result = 0;
		// Counting stops at the first stage without stars, so stars {3,2,0,1} give 2.
		for (int i = 0; i < arr[episode].star.Length; i++)
		{
			if (arr[ep - 1].star[i] > 0)
			{
				result++;
			}
			else
			{
				break;
			}
		}

		SetClearedEpisodeNumber(result);

		if (type == STAGE_TYPE.NORMAL)
		{
			SetAsNormal();
		}
		else
		{
			SetAsPremium();
		}
	}

	private int CountCleared(int ep)
	{
		EpisodeInfo[] arr;

		arr = DataManager.Instance.episodeData.data;

		int result = 0;
		for (int i = 0; i < arr[ep].star.Length; i++)
		{
			if (arr[ep].star[i] > 0)
			{
				result++;
			}
			else
			{
				break;
			}
		}
		return result;
	}

	public void SetClearedEpisodeNumber(int n)
	{
		// The "/80" is fixed text, not derived from the stage count.
		episodeInfo.text = n.ToString() + "/80";
	}

	/// <summary>
	/// Expects six hex digits RRGGBB with no '#'; "e68c17" gives 230/255, 140/255, 23/255, with
	/// alpha 1.
	/// </summary>
	private Color GetColor(string hex)
	{

		float red, green, blue;

		string value;
		value = hex.Substring(0, 2);
		red = int.Parse(value, NumberStyles.HexNumber) / 255.0f;

		value = hex.Substring(2, 2);
		green = int.Parse(value, NumberStyles.HexNumber) / 255.0f;

		value = hex.Substring(4, 2);
		blue = int.Parse(value, NumberStyles.HexNumber) / 255.0f;

		return new Color(red, green, blue);
	}

	public void Lock(bool isLocked)
	{
		this.isLocked = isLocked;

		Locked.SetActive(isLocked);
		Unlocked.SetActive(!isLocked);
	}

	public void SetPrice(int price)
	{
		this.price.text = price.ToString();
	}

	public void SetAsPremium()
	{
		type = STAGE_TYPE.PREMIUM;

		price.gameObject.SetActive(true);
		starIcon.gameObject.SetActive(true);
		lockText.gameObject.SetActive(false);
	}

	public void SetAsNormal()
	{
		type = STAGE_TYPE.NORMAL;

		price.gameObject.SetActive(true);
		starIcon.gameObject.SetActive(true);
		lockText.gameObject.SetActive(false);
	}

	public void SetTitle(int ep, string title)
	{
		
	}
}
