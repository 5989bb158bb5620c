/*
 * Drives the character selection screen: a grid of character buttons, a highlight object that is
 * moved onto the picked child, and buy, equip and in-use buttons, of which the code shows one at a
 * time. The grid's child order matches the index of the name, effect and price tables. Init places
 * the highlight and a swing tween on the chosen character. InvenCheck tints every child by
 * ownership and picks the button for the selection. OnClick changes the selection, BuyCharacter
 * and Equip change ownership or the equipped index kept in the CharacterNumber preference, and
 * Update reruns Init after SetDirty. On iPhone it also starts and reflects Game Center sign-in.
 */
using System.Collections;
using UnityEngine;

using Newtonsoft.Json.Linq;

using System.Collections.Generic;

public class CharacterSelectUI : MonoBehaviour, MonoBehaviour_Event {

	public GameObject characterGrid;
	public GameObject onClickBG;

	public GameObject btnBuy;
	public GameObject btnEquip;
	public GameObject btnJoining;

	public UILabel lblName;
	public UILabel lblExplanation;
	public UILabel charPirce;

	/// <summary>
	/// Stays -1 until the first Init, which loads the equipped index from preferences. OnClick then
	/// replaces it with the index of the clicked grid child.
	/// </summary>
	private int selectedIndex = -1;

	/// <summary>
	/// Entry i belongs to grid child i, as do charEffect[i] and price[i]. All three tables hold 24
	/// entries, so the grid must not have more children than that.
	/// </summary>
	private string[] characterName = new string[] {
		"루팡",				// 0
		"홈즈",
		"박문수",
		"퀸",
		"해머",

		"뒤팽",				// 5
		"신부님",
		"후드",
		"벨지안",
		"헤일로",

		"닥터",				// 10
		"울프",
		"귀족",
		"미쓰 파믈",
		"닌자몽",

		"수도승",			// 15
		"적인걸",
		"경찰 87호",
		"스페이드",
		"이브",

		"키드",				// 20
		"톰",
		"핀",
		"홍길동"
	};

	private string[] explanation = new string[] {
		"위대한 대도인데 공짜!",		// 루팡
		"위대한 탐정인데 염가 출연!",	// 홈즈
		"암행어사 출두야!",
		"우아하게",
		"다 덤벼!",

		"누가 넘버2래?",				// 5
		"조약돌을 어디에 숨길까?",
		"활만 잘 쏘는 게 아님!",
		"회색 뇌세포가 움직이고 있어",
		"악은 악으로 갚아주지",

		"담배는 해로워요",				// 10
		"아오오오오오오오~",
		"미로가 너무 많다",
		"앉아 있어도 다 보여",
		"꼬마야, 강해져라!",

		"천천히 해봐",					// 15
		"여왕님이 부르셔.",
		"전원 출동!",
		"계란은 뻑뻑한 게 맛있지",
		"사과는 맛있어",

		"화끈한 선물이 필요해",			// 20
		"말썽의 왕자",
		"모험의 왕자",
		"다 내 맴이여!"
	};

	/// <summary>
	/// Shown as the explanation text after STM.I.Trans, not the explanation table.
	/// </summary>
	private string[] charEffect = new string[] {
		"효과 없음",
		"힌트 +3",
		"폭탄 +1",
		"시간 +4",
		"속도 +10%",

		"속도 +10% / 힌트 +5",
		"속도 +10% / 폭탄 +1",
		"속도 +10% / 시간 +8",
		"속도 +25%",
		"속도 +25% / 힌트 +7",

		"속도 +25% / 폭탄 +1",
		"속도 +25% / 시간 +12",
		"속도 +40%",
		"속도 +40% / 힌트 +10",
		"속도 +40% / 폭탄 +1",

		"속도 +40% / 시간 +16",
		"속도 +65%",
		"속도 +65% / 힌트 +13",
		"속도 +65% / 폭탄 +2",
		"속도 +65% / 시간 +20",

		"속도 +100%",
		"속도 +100% / 힌트 +16",
		"속도 +100% / 폭탄 +2",
		"속도 +100% / 시간 +24"
	};

	/// <summary>
	/// Cost passed to CharacterData.BuyCharacter and shown on the buy button. A price of 0, as at
	/// index 0, makes the buy button show a fixed text label instead of a number.
	/// </summary>
	private int[] price = new int[] {
		   0,  40,  60,  80, 110,
		 140, 170, 200, 240, 280,
		 320, 360, 410, 460, 510,
		 560, 630, 700, 770, 840,
		 930, 1020, 1110, 1200
	};

	public GameObject IOSObject;

	/// <summary>
	/// Set through SetDirty so that Init runs on the next Update rather than at once.
	/// </summary>
	public bool dirty = false;

	void Start()
	{
		Init();
	}
	public void SetDirty()
	{
		dirty = true;
	}
	/// <summary>
	/// Rebuilds the view for selectedIndex. It ends in the in-use button state and lets InvenCheck
	/// switch that to the equip button when the selection is owned but not equipped.
	/// </summary>
	public void Init()
	{
		// 아이폰
		if (Application.platform == RuntimePlatform.IPhonePlayer && !G.Platform.IsAuth(ServiceType.GameCenter))
		{
			// The callback is empty; the result is seen only through G.Platform.IsAuth, which
			// Update polls to toggle IOSObject.
			StartCoroutine(
				this.ProcessStartAuth(ServiceType.GameCenter, (AuthResult result) =>
				{
				}));
		}

		// PlayerPrefs.GetInt returns 0 when CharacterNumber was never saved, so a first run
		// selects character 0.
		if ( selectedIndex < 0 )
		{
			// 기본 셋팅
			selectedIndex = PlayerPrefs.GetInt("CharacterNumber");
		}

		// Parenting with worldPositionStays false and then zeroing localPosition puts the
		// highlight exactly on the selected child.
		Transform sel = characterGrid.transform.GetChild(selectedIndex);
		onClickBG.transform.SetParent( sel, false);
		onClickBG.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

		lblName.text = characterName[ selectedIndex ];
		lblExplanation.text = STM.I.Trans( charEffect[selectedIndex] );

		// The tween is added once per child and reused afterwards: it rocks the child between +7
		// and -7 degrees on Z, one second each way, ping-pong.
		Transform trans = characterGrid.transform.GetChild(selectedIndex);
		TweenRotation tween = trans.GetComponent<TweenRotation>();
		if (tween == null)
		{
			tween = trans.gameObject.AddComponent<TweenRotation>();
			tween.from = new Vector3(0f, 0f, 7f);
			tween.to = new Vector3(0f, 0f, -7f);
			tween.duration = 1f;
			tween.style = UITweener.Style.PingPong;
		}
		tween.enabled = true;

		btnBuy.SetActive(false);
		btnEquip.SetActive(false);
		btnJoining.SetActive(true);
		InvenCheck();
	}

	/// <summary>
	/// Loops over every grid child and indexes dt.own with the same i, so own must be at least as
	/// long as the grid's child count.
	/// </summary>
	public void InvenCheck()
	{
		CharacterData dt = DataManager.Instance.characterData;

		for (int i = 0; i < characterGrid.transform.childCount; i++)
		{
			UIWidget curr_widget = characterGrid.transform.GetChild(i).GetComponent<UIWidget>();
			UIButton curr_button = characterGrid.transform.GetChild(i).GetComponent<UIButton>();

			if (!dt.own[i])
			{
				// Unowned characters are tinted grey (75 of 255 per channel, about 0.29).
				float no = 75f / 255f;
				curr_widget.color = new Color(no, no, no);

				curr_button.defaultColor = curr_widget.color;
			}
			else
			{
				curr_widget.color = new Color(1.0f, 1.0f, 1.0f);
				
				curr_button.defaultColor = curr_widget.color;

				// Only the selected, owned child changes the buttons. An unowned selection keeps
				// whatever button state was set before this call.
				if (selectedIndex == i)
				{
					if (PlayerPrefs.GetInt("CharacterNumber") == selectedIndex)
					{
						btnBuy.SetActive(false);
						btnEquip.SetActive(false);
						btnJoining.SetActive(true);
					}
					else
					{
						btnBuy.SetActive(false);
						btnEquip.SetActive(true);
						btnJoining.SetActive(false);
					}
				}
			}

			// The same colour is copied to every button state, so hovering or pressing a child
			// does not change its tint.
			curr_button.hover = curr_widget.color;
			curr_button.disabledColor = curr_widget.color;
			curr_button.pressed = curr_widget.color;
		}
	}
	
	/// <summary>
	/// Waits for the platform's auth coroutine to fill authResult, then hands that result to
	/// completeAction if one was given.
	/// </summary>
	private IEnumerator ProcessStartAuth( ServiceType serviceType, System.Action<AuthResult> completeAction = null)
	{
		AuthResult authResult = new AuthResult();

		yield return StartCoroutine(G.Platform.ProcessAuth(serviceType, authResult));
		
		if( completeAction != null)
			completeAction(authResult);
	}

	/// <summary>
	/// Runs every frame: first applies a pending SetDirty, then refreshes the visibility of
	/// IOSObject.
	/// </summary>
	void Update()
	{
		if ( dirty )
		{
			Init();
			dirty = false;
		}


		// IOSObject is hidden on Android. On iPhone it stays visible until Game Center reports
		// signed in. Other platforms leave it as it is.
		if (Application.platform == RuntimePlatform.Android)
		{
			IOSObject.SetActive(false);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (!G.Platform.IsAuth(ServiceType.GameCenter))
			{
				IOSObject.SetActive(true);
			}
			
			if (G.Platform.IsAuth(ServiceType.GameCenter))
			{
				IOSObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// On iPhone only, it shows a notice popup whose text depends on whether Game Center is signed
	/// in. Layer 5 is Unity's built-in UI layer, and the +200 depth lifts the popup above the
	/// panels under PopupParent.
	/// </summary>
	public void LoginSocial()
	{
		// 아이폰
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (G.Platform.IsAuth(ServiceType.GameCenter))
			{
				GameObject restore = STM.I.PopupOk(this, GameObject.FindGameObjectWithTag("PopupParent").transform, "알림", "Restored");
				restore.layer = 5;
				restore.GetComponent<UIPanel>().depth += 200;
			}
			else
			{
				GameObject restore = STM.I.PopupOk(this, GameObject.FindGameObjectWithTag("PopupParent").transform, "알림", "게임 센터 정책에 따라 게임 센터 로그인 취소시,\r\n로그인 팝업이 다시 활성화 되지 않습니다.\r\n게임 센터 연동을 다시 하시려면 게임을 재시작 해주시기 바랍니다.");
				restore.layer = 5;
				restore.GetComponent<UIPanel>().depth += 200;
			}
		}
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
	/// The highlight is moved to sender before the loop checks that sender belongs to the grid. A
	/// sender outside the grid therefore still gets the highlight and stops the old tween, but
	/// selectedIndex stays the same.
	/// </summary>
	public void OnClick(GameObject sender)
	{
		onClickBG.transform.SetParent(sender.transform, false);
		onClickBG.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

		// Stops the previous selection's swing and resets it to upright before a new child takes
		// over.
		Transform selTr = characterGrid.transform.GetChild(selectedIndex);
		selTr.localRotation = Quaternion.Euler(0, 0, 0);
		TweenRotation tweenr = selTr.GetComponent<TweenRotation>();
		if (tweenr != null)
		{
			tweenr.enabled = false;
		}

		CharacterData dt = DataManager.Instance.characterData;

		for (int i = 0; i < characterGrid.transform.childCount; i++)
		{
			Transform trans = characterGrid.transform.GetChild(i);

			// Only the first child matching sender is handled; break ends the search.
			if (sender == trans.gameObject)
			{
				selectedIndex = i;

				lblName.text = characterName[i];
				lblExplanation.text = STM.I.Trans( charEffect[i] );

				Transform selTrans = characterGrid.transform.GetChild(selectedIndex);
				TweenRotation tween = selTrans.GetComponent<TweenRotation>();
				if (tween == null)
				{
					tween = selTrans.gameObject.AddComponent<TweenRotation>();
					tween.from = new Vector3(0f, 0f, 7f);
					tween.to = new Vector3(0f, 0f, -7f);
					tween.duration = 1f;
					tween.style = UITweener.Style.PingPong;
				}
				tween.enabled = true;

				// The equipped character shows the in-use button. Any other character shows buy if
				// it is unowned and equip if it is owned, never both.
				if (i == PlayerPrefs.GetInt("CharacterNumber"))
				{
					btnJoining.SetActive(true);
					btnBuy.SetActive(false);
					btnEquip.SetActive(false);
				}
				else
				{
					bool checkBuy = !dt.own[i];
					btnBuy.SetActive(checkBuy);
					
					UILabel lbl = btnBuy.transform.Find("Label").GetComponent<UILabel>();
					// Example: index 5 shows "140"; index 0 has price 0 and shows the fixed label
					// instead.
					if ( price[i] > 0 )
					{
						lbl.text = price[i].ToString();
					}
					else
					{
						lbl.text = "오직 선물상자";
					}

					btnEquip.SetActive(!checkBuy);
					btnJoining.SetActive(false);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Buys only when the selection is unowned. The ownership count and achievement checks below
	/// run on every call, even when nothing was bought.
	/// </summary>
	public void BuyCharacter()
	{
		CharacterData dt = DataManager.Instance.characterData;
		if (!dt.own[selectedIndex])
		{
			dt.BuyCharacter(selectedIndex, price[selectedIndex]);
			InvenCheck();
		}

		// Counts every owned entry, including any bought earlier. With 12 owned, the 5 and 10
		// thresholds both pass and the 20 threshold does not.
		int count = 0;
		for (int i = 0; i < dt.own.Length; i++)
		{
			if (dt.own[i])
			{
				count++;
			}
		}

		if (count >= 5)
		{
			// Each preference flag is set to 1 after its achievement call, so each achievement is
			// sent at most once on this device.
			int k = PlayerPrefs.GetInt("detective5", 0);

			if (k == 0)
			{
				G.Platform.Game.SetAchievementComplete("achievement_little_hero_5");
				PlayerPrefs.SetInt("detective5", 1);
			}
		}
		if (count >= 10)
		{
			int k = PlayerPrefs.GetInt("detective10", 0);

			if (k == 0)
			{
				G.Platform.Game.SetAchievementComplete("achievement_10_big_detectives");
				PlayerPrefs.SetInt("detective10", 1);
			}
		}
		if (count >= 20)
		{
			int k = PlayerPrefs.GetInt("detective20", 0);

			if (k == 0)
			{
				G.Platform.Game.SetAchievementComplete("achievement_20_of_detectives");
				PlayerPrefs.SetInt("detective20", 1);
			}
		}
	}

	/// <summary>
	/// Saves n as the equipped index and hands a new Character(n) to GameManager. Refresh reruns
	/// Init, which shows the in-use button because the saved index now matches the selection.
	/// </summary>
	public void Equip(int n)
	{
		Character c = new Character(n);

		PlayerPrefs.SetInt("CharacterNumber", n);

		GameManager.Instance.character = c;

		Refresh();
	}

	public void EquipCharacter()
	{
		Equip( selectedIndex );
	}

	private void Refresh()
	{
		Init();
	}



	#region MonoBehaviour_Event members

	/// <summary>
	/// Both inventory messages only re-tint the grid and update the buttons; the selection and
	/// labels stay as they are.
	/// </summary>
	public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
		switch (_msg_type)
		{
		case MSG_TYPE.INVEN_BUY:
			InvenCheck();
			break;

		case MSG_TYPE.INVEN_NOW:
			InvenCheck();
			break;
		}
	}
	#endregion
}
