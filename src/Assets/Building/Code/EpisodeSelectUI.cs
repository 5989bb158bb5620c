/*
 * Runs the episode selection screen: a normal grid numbered from episode 1 and a premium grid
 * numbered from 11. It switches between them by centering the chosen grid and retargeting the drag
 * scroll view. Initialize waits for the episode data, then init gives each EpisodeSelector its
 * number, type, title and unlock price. Clicking an unlocked selector opens stage select for that
 * episode. Clicking a locked one raises a yes/no popup naming UnlockEpisodeNormal or
 * UnlockEpisode, which spend the cost through WealthManager, mark the episode opened, save and
 * rebuild the grids.
 */
using System.Collections;
using UnityEngine;

public class EpisodeSelectUI : MonoBehaviour {

	public UICenterOnChild centerOnChild;

	public GameObject normalGrid;
	public GameObject premiumGrid;

	public GameObject btnToNormal;
	public GameObject btnToPremium;

	public UIDragScrollView dragger;

	/// <summary>
	/// Twenty titles: entries 0 to 9 feed the normal grid and entries 10 to 19 the premium grid.
	/// </summary>
	string[] titles = new string[] {
		"북극에서의\r\n모험",
		"달세계 여행",
		"크리스마스에\r\n고생하기",
		"소풍의 악몽",
		"화산의 유적",

		"아침의 나라",
		"황사의 밤",
		"장마",
		"등대의 날",
		"석양의 모험",

		"빅 브레이크",
		"서울의 달",
		"인디언 서머",
		"대관람차\r\n아래에서",
		"현기증",

		"뉴욕, 뉴욕!",
		"파리의 순결",
		"위대한 사나이,\r\n벤",
		"칼리오스트로의\r\n성",
		"두 개의 달"
	};

	int stageBuyIndex = -1;

	/// <summary>
	/// Unlock cost of premium selector c, shown through SetPrice and charged by UnlockEpisode.
	/// Normal episodes use a fixed 50 instead.
	/// </summary>
	int[] prices = new int[] {
		250, 250, 250, 250, 250,
		250, 250, 250, 250, 250
	};

	// Use this for initialization
	void Start()
	{
		StartCoroutine( Initialize() );
	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// Does nothing without a network connection. Otherwise it puts the shop popup prefab under the
	/// PopupParent object.
	/// </summary>
	public void OpenShop()
	{
		if (!Net_ST.I.IsConnect())
			return;

		GameObject trade = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupShopLite");
		trade.layer = 5;

		Instantiate(trade, GameObject.FindGameObjectWithTag("PopupParent").transform, false);
	}

	/// <summary>
	/// Each pass calls ReadAllData and waits one frame until isEpisodeDataLoaded turns true. Only
	/// then do the grids get built and the daily-maze or first-play check run.
	/// </summary>
	IEnumerator Initialize()
	{
		while (!DataManager.Instance.isEpisodeDataLoaded)
			yield return LoadData();

		init();
		if (!GameManager.Instance.CheckDailyMaze())
			GameManager.Instance.CheckFirstPlay();
	}

	IEnumerator LoadData()
	{
		DataManager.Instance.ReadAllData();

		yield return null;
	}

	/// <summary>
	/// Selectors are numbered in the order GetComponentsInChildren returns them. With ten selectors
	/// per grid, the normal ones become episodes 1 to 10 and the premium ones 11 to 20.
	/// </summary>
	public void init()
	{
		EpisodeSelector[] selectors = normalGrid.GetComponentsInChildren<EpisodeSelector>();
		int ep = 0;
		foreach (var sel in selectors)
		{
			sel.InitializeEpisodeSelector(
				ep + 1,
				EpisodeSelector.STAGE_TYPE.NORMAL,
				titles[ep]
			);
			sel.SetPrice(50);
	
			ep++;
		}

		selectors = premiumGrid.GetComponentsInChildren<EpisodeSelector>();
		// Premium selectors read titles from 10 and prices from 0, so that grid can hold at most
		// ten selectors.
		ep = 10;
		int c = 0;
		foreach (var sel in selectors)
		{
			sel.InitializeEpisodeSelector(
				ep + 1,
				EpisodeSelector.STAGE_TYPE.PREMIUM,
				titles[ep]
			);
			sel.SetPrice(prices[c]);
			c++;
			ep++;
		}
	}

	/// <summary>
	/// Polls every frame until popupParent is down to one child, then resets both scroll views to
	/// their start.
	/// </summary>
	public IEnumerator EyecatchClose(Transform popupParent)
	{
		while (true)
		{
			if (popupParent.childCount == 1)
				break;

			yield return null;
		}

		normalGrid.GetComponent<UIScrollView>().ResetPosition();
		premiumGrid.GetComponent<UIScrollView>().ResetPosition();
	}

	public void OnNormalButton()
	{
		btnToNormal.SetActive(false);
		btnToPremium.SetActive(true);

		centerOnChild.CenterOn(normalGrid.transform);

		dragger.scrollView = normalGrid.GetComponent<UIScrollView>();
	}

	public void OnPremiumButton()
	{
		btnToNormal.SetActive(true);
		btnToPremium.SetActive(false);

		centerOnChild.CenterOn(premiumGrid.transform);

		dragger.scrollView = premiumGrid.GetComponent<UIScrollView>();
	}

	public void TurnOn()
	{
		gameObject.SetActive(true);
	}

	public void TurnOff()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Finds the sender's index i among the children of the Grid object under the matching grid.
	/// Normal child i is episode i + 1, stored at data index i. Premium child i is episode i + 11,
	/// stored at data index i + 10: the third premium child (i = 2) opens episode 13, data index
	/// 12.
	/// </summary>
	public void OnButtonClick(GameObject sender)
	{
		EpisodeSelector sel = sender.GetComponent<EpisodeSelector>();
		if (sel.StageType == EpisodeSelector.STAGE_TYPE.NORMAL)
		{
			Transform parent = normalGrid.transform.Find("Grid");
			for (int i = 0; i < parent.childCount; i++)
			{
				GameObject e = parent.GetChild(i).gameObject;

				if (sender == e)
				{
					EpisodeSelector s = e.GetComponent<EpisodeSelector>();
					if (s.IsLocked)
					{
						stageBuyIndex = i + 10;

						// "()" in the translated text is replaced with the cost: 50 here,
						// prices[i] for premium.
						string msg = STM.I.Trans(@"별()개를 사용하시겠습니까?");
						msg = msg.Replace("()", (50).ToString());

						// The popup gets the callback name and the row index as text, which is the
						// string UnlockEpisodeNormal parses.
						GameObject popup = STM.I.PopupYesNo(this, GameObject.Find("PopupPanel").transform, "알림", msg, "UnlockEpisodeNormal", i.ToString());
						popup.transform.localScale = new Vector3(1, 1, 1);
						popup.layer = 5;
					}
					else
					{
						GameManager.Instance.StageSelectUIInitialize(i + 1);
						GameManager.Instance.ShowEpisodeSelectUI(false);
						GameManager.Instance.ShowStageSelectUI(true);
					}

					break;
				}
			}
		}
		else
		{
			Transform parent = premiumGrid.transform.Find("Grid");
			for (int i = 0; i < parent.childCount; i++)
			{
				GameObject e = parent.GetChild(i).gameObject;
				EpisodeSelector s = e.GetComponent<EpisodeSelector>();

				if (sender == e)
				{
					if (s.IsLocked)
					{
						stageBuyIndex = i + 10;

						string msg = STM.I.Trans(@"별()개를 사용하시겠습니까?");
						msg = msg.Replace("()", (prices[i]).ToString());


						GameObject popup = STM.I.PopupYesNo(this, GameObject.Find("PopupPanel").transform, "알림", msg, "UnlockEpisode", i.ToString());
						popup.transform.localScale = new Vector3(1, 1, 1);
						popup.layer = 5;
					}
					else
					{
						GameManager.Instance.StageSelectUIInitialize(i + 11);
						GameManager.Instance.ShowEpisodeSelectUI(false);
						GameManager.Instance.ShowStageSelectUI(true);
					}

					break;
				}
			}
		}
	}

	/// <summary>
	/// index is the normal row number and is used directly as the data index. Nothing changes
	/// unless SpendGem(50) returns true.
	/// </summary>
	public void UnlockEpisodeNormal(string index)
	{
		if (WealthManager.Instance.SpendGem(50))
		{
			DataManager.Instance.episodeData.data[int.Parse(index)].opened = true;
			DataManager.Instance.episodeData.data[int.Parse(index)].star[0] = 0;			// 에피소드 풀리면 해당 에피소드의 스테이지 1은 오픈될 수 있도록 설정.
			DataManager.Instance.SaveAllData();
			GameManager.Instance.episodeUI.init();
		}
	}

	/// <summary>
	/// index is the premium row, used both for its price and, plus 10, as the data index. Row 0
	/// costs prices[0] and opens data entry 10.
	/// </summary>
	public void UnlockEpisode(string index)
	{
		if (WealthManager.Instance.SpendGem( prices[ int.Parse(index) ] ))
		{
			DataManager.Instance.episodeData.data[int.Parse(index) + 10].opened = true;
			DataManager.Instance.episodeData.data[int.Parse(index) + 10].star[0] = 0;			// 에피소드 풀리면 해당 에피소드의 스테이지 1은 오픈될 수 있도록 설정.
			DataManager.Instance.SaveAllData();
			GameManager.Instance.episodeUI.init();
		}
	}

	/// <summary>
	/// Opens the eyecatch popup under PopupPanel with the scene name MainScene.
	/// </summary>
	public void BackToMain()
	{
		GameObject returnMain = STM.I.PopupEyecatch(GameObject.Find("PopupPanel").transform, true, "MainScene");
		returnMain.layer = 5;
	}

	public void OnCharacterButton()
	{
		GameManager.Instance.ShowCharacterUI();
	}
}
