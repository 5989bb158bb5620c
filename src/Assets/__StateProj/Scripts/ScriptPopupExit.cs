/*
 * Runs a popup that either confirms leaving the app (EXIT) or shows a list of other games
 * (OTHERS), fills two rows of game icons from a cached list, and grants a gem reward for visiting
 * a link. init_yes_no sets m_popup_type, which Start reads to decide whether to attach the native
 * ad and show a banner, so it has to be called before Start runs; OnDestroy undoes the banner
 * change for each type. OnEnable resets the row dictionaries and starts Check_List. Check_List
 * downloads the list only when the server version has changed, then rebuilds the rows and loads
 * the icons one at a time through ImageLoad. ImageLoad sets m_tableRepaint so that Update lays out
 * both tables again. Update also moves the popup from CREATED to READY_TOUCH and shows the reward
 * countdown, and OnApplicationPause grants the reward when the app resumes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using System.Globalization;

public class ScriptPopupExit : MonoBehaviour, MonoBehaviour_Event
{

	public enum POPUP_TYPE
	{
		EXIT,
		OTHERS
	}

	public enum UI_STATE
	{
		CREATED, READY_TOUCH, CLOSE_ANI, CLOSED
	}
	/// <summary>
	/// Moves from CREATED to READY_TOUCH in Update once the shadow fade-in has ended, to CLOSE_ANI
	/// in Close, and to CLOSED in Closed; the back key and Close only act in READY_TOUCH.
	/// </summary>
	public						UI_STATE				m_UI_SATATE;

    public UISprite                 m_frame;
	//======================================================
	// 원본 보관
	//======================================================
	public	GameObject			m_titleLabel;
	public	GameObject			m_textLabel;
	public	GameObject			m_sprite_shadow;
	
	public	GameObject			m_BtnOk;
	/// <summary>
	/// Read by name through parameter 0 of the OK delegate, so the field name must keep matching
	/// the string "m_Ok_return" used in init_yes_no.
	/// </summary>
	public	string				m_Ok_return;
	
	public	GameObject			m_BtnCancel;
	/// <summary>
	/// Read by name through parameter 0 of the cancel delegate, so the field name must keep
	/// matching the string "m_Cancel_return".
	/// </summary>
	public	string				m_Cancel_return;

	public	GameObject			m_BtnClose;
	
	public FbNativeAdTarget     FbNativeAd;
	public GameObject			m_item_panel;
	public GameObject			m_item_table;
	public GameObject			m_item_rowObj;

	public GameObject			m_3_item_panel;
	public GameObject			m_3_item_table;
	public GameObject			m_3_item_rowObj;
	public GameObject			m_3_item_scroll;

	/// <summary>
	/// Set by ImageLoad callbacks and cleared by Update, so several icon loads finishing in one
	/// frame cause a single relayout.
	/// </summary>
	private bool				m_tableRepaint = false;
	private POPUP_TYPE			m_popup_type;
	/// <summary>
	/// Handle of the Scroll_List coroutine, started at the end of Check_List and stopped by
	/// Press_URL.
	/// </summary>
	private	Coroutine			m_co_Wheel;
	/// <summary>
	/// Maps a row name (Item_i) to the product id or URL that Click_URL opens.
	/// </summary>
	private	Dictionary<string, string>					m_dicProduct = new Dictionary<string, string>();
	/// <summary>
	/// Rows of the top list, keyed by GameObject name; it always keeps the template row
	/// m_item_rowObj, which Check_List never destroys because it is the source for Instantiate.
	/// </summary>
	private	Dictionary<string, GameObject>				m_dicRow = new Dictionary<string, GameObject>();
	private	Dictionary<string, GameObject>				m_3_dicRow = new Dictionary<string, GameObject>();

    public AF_SPRITE_ANI        m_other_star;
    public UILabel              m_other_time;
    /// <summary>
    /// Time of the last company-link click; a time one day ahead means no pending click, because
    /// the elapsed time is then negative and fails the 5-second test in OnApplicationPause.
    /// </summary>
    private System.DateTime     m_clickTime = System.DateTime.Now.AddDays(1);
    /// <summary>
    /// Time when the next visit reward becomes available; Start replaces this initial value with
    /// the saved time, or with now when nothing is saved.
    /// </summary>
    private System.DateTime     m_reloadTime = System.DateTime.Now.AddDays(1);
    /// <summary>
    /// Gems per reward; CallBack sets it to 0 after a grant, so later grants from the same popup
    /// add nothing and the label shows 0.
    /// </summary>
    private int                 m_addGem = 20;
	//======================================================
	// 예 아니오
	//======================================================
    public void					init_yes_no(
        MonoBehaviour _sender,
        string _Yes_method, string _Yes_return, string _No_method, string _No_return,
        string _title, string _text, POPUP_TYPE _view_type)
	{
		// Sets the layout for the type and wires the button callbacks; Start and OnDestroy both
		// depend on the type stored here.
		m_popup_type = _view_type;

		switch (m_popup_type)
		{
		case POPUP_TYPE.EXIT:
            // EXIT hides the three-item panel, so the frame shrinks by that panel's height; for
            // example, a frame 600 high with a panel 200 high becomes 400.
            m_frame.height -= (int)m_3_item_panel.GetComponent<UIPanel>().height;
			m_3_item_panel.SetActive(false);
			m_3_item_scroll.SetActive(false);
			FbNativeAd.gameObject.SetActive(false);
			break;
		case POPUP_TYPE.OTHERS:
            // OTHERS hides the default banner while the popup is open, and OnDestroy shows it
            // again.
            G.Ads.BannerAd.SetViewStateRef(false, BannerAdPositionType.Default);
            FbNativeAd.gameObject.SetActive(false);
			// Anchors the text label's top to the frame's bottom offset, then hides OK, Cancel and
			// the text, which leaves the list and the close button.
			m_textLabel.GetComponent<UILabel>().topAnchor.absolute = m_frame.bottomAnchor.absolute;
			m_BtnOk.SetActive(false);
			m_BtnCancel.SetActive(false);
			m_textLabel.SetActive(false);
			break;
		}
		
		// Callbacks are wired only when a sender and a Yes method name are both given; without a
		// No method, this method attaches no handler to Close or to a tap on the shadow.
		if (_sender != null && _Yes_method != null)
		{
			m_Ok_return = _Yes_return;
			m_Cancel_return = _No_return;
			
			// The target method receives the value of m_Ok_return through parameter 0, so it needs
			// at least one parameter.
			EventDelegate _eventda_ok = new EventDelegate(_sender, _Yes_method);
			_eventda_ok.parameters[0].obj = this.gameObject.GetComponent<ScriptPopupExit>();
			_eventda_ok.parameters[0].field = "m_Ok_return";
			EventDelegate.Add(m_BtnOk.GetComponent<UIButton>().onClick, _eventda_ok);
            
			if (_No_method != null)
			{
				EventDelegate _eventda_cancel = new EventDelegate(_sender, _No_method);
				_eventda_cancel.parameters[0].obj = this.gameObject.GetComponent<ScriptPopupExit>();
				_eventda_cancel.parameters[0].field = "m_Cancel_return";
				EventDelegate.Add(m_BtnCancel.GetComponent<UIButton>().onClick, _eventda_cancel);
                // One cancel delegate is shared by the Cancel button, the Close button and a tap
                // on the background shadow.
                EventDelegate.Add(m_BtnClose.GetComponent<UIButton>().onClick, _eventda_cancel);
                EventDelegate.Add(m_sprite_shadow.GetComponent<UIEventTrigger>().onClick, _eventda_cancel);			
			}
		}
		
		m_titleLabel.GetComponent<UILabel>().text = _title;
		m_textLabel.GetComponent<UILabel>().text = _text;
	}

    /// <summary>
    /// Shows the native ad target and attaches an ad to it under a placement label; only Start
    /// calls it, and only for EXIT popups.
    /// </summary>
    private void ActiveFbNativeAd()
    {
        FbNativeAd.gameObject.SetActive(true);
        FbNativeAdObject.Attach(FbNativeAd, "종료팝업");
    }
	
	//======================================================
	// 시작 끝
	//======================================================
	void OnEnable()
	{
		// Resets each dictionary to just its hidden template row, so that Check_List can rebuild
		// the rows from a known state.
		m_dicRow.Clear();
		m_3_dicRow.Clear();
		
		m_dicRow.Add(m_item_rowObj.name, m_item_rowObj);
		m_item_rowObj.SetActive(false);
		m_3_dicRow.Add(m_3_item_rowObj.name, m_3_item_rowObj);
		m_3_item_rowObj.SetActive(false);
		
		StartCoroutine(Check_List());
	}	
	void OnDestroy()
	{
		// Undoes the banner change for the type: EXIT hides the single banner that Start showed,
		// and OTHERS shows the default banner again after init_yes_no hid it.
		switch(m_popup_type)
		{
		case POPUP_TYPE.EXIT: // 앱 종료 알림 팝업 창
			G.Ads.BannerAd.HideSingle();
			break;
		case POPUP_TYPE.OTHERS: // 다른 팝업 창
            G.Ads.BannerAd.SetViewStateRef(true, BannerAdPositionType.Default);
			break;
		}
	}	
	//======================================================
	// 세상의 모든 문자
	//======================================================
	public void				Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
	}

	
	//======================================================
	// 오류
	//======================================================
	public void			CallBack(string _type)
	{
		// Receives the result of the reward popup opened in OnApplicationPause; the argument is
		// split on '|' and only the first part chooses the action.
		Debug.Log("CallBack: " + _type);

		if(string.IsNullOrEmpty(_type))
		{
		}
		else
		{
			string[] _list = _type.Split('|');
			switch(_list[0])
			{
			case "ok_추천게임_방문보상":
                {
                    Dictionary<string, string> _data = new Dictionary<string, string>();
                    _data.Add("gem", "0");
                    // Loads the saved gem count, adds m_addGem and saves the total, then zeroes
                    // m_addGem so the same grant cannot be added twice; for example, a saved 35
                    // with m_addGem 20 is saved as 55.
                    StartCoroutine(Net_ST.I.OFF_Load(_data,
                        () =>
                        {
                            _data["gem"] = (int.Parse(_data["gem"]) + m_addGem).ToString();
                            StartCoroutine(Net_ST.I.OFF_Save(_data));
                            m_addGem = 0;
                        }
                    ));
                }
                break;
			}
		}
	}


	//======================================================
	// 시작 끝
	//======================================================
	void Start()
	{
		m_UI_SATATE = UI_STATE.CREATED;
        
        // The saved time uses the same yyyyMMddHHmmss format that OnApplicationPause writes; when
        // nothing is saved, the reward is available at once.
        string _reloadTime = Net_ST.I.LOADTEXT("OTHER_GAME_NEXT_REWARD_TIME", string.Empty);
        if (string.IsNullOrEmpty(_reloadTime))
        {
            m_reloadTime = System.DateTime.Now;
        }
        else
        {
            m_reloadTime = System.DateTime.ParseExact(_reloadTime, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }

        // Only EXIT popups show the native ad and a medium-rectangle banner at the top; OnDestroy
        // hides that banner.
        if (m_popup_type == POPUP_TYPE.EXIT)
        {
            this.ActiveFbNativeAd();
            G.Ads.BannerAd.ShowSingle(BannerAdPositionType.Top, -1, AdSize.MediumRectangle);
        }
    }

	void Update()
	{
		//----------------------------------
		// 순서 맞추기
		//----------------------------------
		switch(m_UI_SATATE)
		{
		case UI_STATE.CREATED:
			// Touch input is enabled only after the shadow's fade-in tween has disabled itself.
			TweenAlpha _tw = m_sprite_shadow.GetComponent<TweenAlpha>();
			if(_tw.isActiveAndEnabled == false)
			{
				m_UI_SATATE = UI_STATE.READY_TOUCH;
			}
			break;

		case UI_STATE.READY_TOUCH:
			break;
		}

		//----------------------------------
		// 리스트 위치 재배치
		//----------------------------------
		if(m_tableRepaint)
		{
			// Cleared before the relayout, so any icon load that finishes later sets it again and
			// causes another pass.
			m_tableRepaint	= false;

			m_item_table.GetComponent<UITable>().Reposition();
			m_item_panel.GetComponent<UIScrollView>().ResetPosition();

			m_3_item_table.GetComponent<UITable>().Reposition();
            m_3_item_panel.GetComponent<UIScrollView>().ResetPosition();
		}
		
		//----------------------------------
		// 입력 및 상태
		//----------------------------------
		if(m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			// The back key works like the Close button by sending it OnClick, so it runs whatever
			// handlers are attached to that button.
			if(STM.I.Is_PRESS_BACK(this))
			{
				m_BtnClose.GetComponent<UIButton>().SendMessage("OnClick");
			}
        }

        // While the reward is pending, the star is dimmed and the label shows the remaining time
        // as total hours:mm:ss (1 day, 2 h, 5 m and 9 s shows 26:05:09); once it is due, the star
        // is opaque and the label shows the gem amount.
        if (m_reloadTime > System.DateTime.Now)
        {
            System.TimeSpan _addTime = m_reloadTime - System.DateTime.Now;
            m_other_star.m_Color.a		= 0.2f;
            m_other_time.text			= string.Format("{0}:{1}:{2}", _addTime.Hours + _addTime.Days * 24, _addTime.Minutes.ToString("D2"), _addTime.Seconds.ToString("D2"));
        }
        else
        {
            m_other_star.m_Color.a = 1;
            m_other_time.text			= m_addGem.ToString();
        }
    }
	
	
	//======================================================
	// 코루틴
	//======================================================
	IEnumerator Scroll_List()
	{
		// With one row or fewer, including the template, there is nothing to rotate through.
		// Otherwise the loop never ends: it enables each row's UICenterOnChild for one frame to
		// snap to it, then waits 3 unscaled seconds before moving on.
		if(m_dicRow.Count <= 1)
		{	// 가운데 정렬할게 없으므로
			yield break;
		}

		while (true)
		{
			foreach (GameObject _go in m_dicRow.Values)
			{
				_go.GetComponent<UICenterOnChild>().enabled = true;
				yield return new WaitForEndOfFrame();
				_go.GetComponent<UICenterOnChild>().enabled = false;
				yield return new WaitForUnscaledSeconds(3);
			}
		}
	}
	IEnumerator Check_List()
	{
		// Offline, the cached list is used as it is. Online, the version is fetched, and the list
		// is downloaded only when that request succeeded and the version differs from the saved
		// OFFERWALL_VER.
		bool _is_new = false;
		if(Net_ST.I.IsConnect() == false)
		{
			if(Debug.isDebugBuild)
				STM.I.ShowToast("[오프라인] 기존의 리스트 불러오기");
		}
		else
		{
			Net_ST.QueueObj _result	= new Net_ST.QueueObj();
	
			ScriptNet _sender = new ScriptNet();
			Net_ST.I.OfferWall_ver(_sender);
			yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
			// The first token of each reply is skipped; the second token here is the version
			// string.
			_result.m_msg_receive.NextToken();
			string _ver_new = _result.m_msg_receive.NextToken();
			string _ver_old = Net_ST.I.LOADTEXT("OFFERWALL_VER", string.Empty);
			_is_new = _result.IsError == Net_ST.QueueObj.ERR_TYPE.NONE && _ver_old != _ver_new;
			if(_is_new)
			{
				// The store type is chosen by platform; any other platform sends an empty store
				// type.
				string _storeType = string.Empty;
				switch (Application.platform)
				{
				case RuntimePlatform.Android:
					_storeType = "google";
					break;
				case RuntimePlatform.IPhonePlayer:
					_storeType = "apple";
					break;
				default:
					_storeType = string.Empty;
					break;
				}
				Net_ST.I.OfferWall_list(_sender, _storeType);
				yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
				// On a download error, the shared default handler is notified and the coroutine
				// ends, so the rows are not rebuilt and Scroll_List never starts.
				if(_result.IsError != Net_ST.QueueObj.ERR_TYPE.NONE)
				{
					Debug.LogError("네트워크 에러 Check_List_0: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
					STM.I.Default_Event(this, this.transform, _result.m_netType, _result.m_msg_receive);
					yield break;
				}
				_result.m_msg_receive.NextToken();
				// The version and the list are saved together only after a successful download, so
				// a failed fetch is attempted again next time.
				Net_ST.I.SAVETEXT("OFFERWALL_VER", _ver_new);
				Net_ST.I.SAVETEXT("OFFERWALL_LIST", _result.m_msg_receive.GetText());
			}
		}
		
		// The cached list holds a count, then for each item a skipped token and an id, a skipped
		// token and an icon URL, and one more skipped token. An empty or non-numeric count leaves
		// _max at 0, which hides both template rows and builds no rows.
		MSG_paser _msg			= new MSG_paser(Net_ST.I.LOADTEXT("OFFERWALL_LIST", string.Empty), 0);
		int _max = 0;
		try
		{
			_max = int.Parse(_msg.NextToken());
		}
		catch
		{
		}
		
		// Destroys the rows made earlier but keeps each template, because the templates are the
		// source for Instantiate.
		m_dicProduct.Clear();
		foreach (GameObject _go in m_dicRow.Values)
		{
			if(_go != m_item_rowObj)
				Destroy(_go);
		}
		m_dicRow.Clear();
		m_dicRow.Add(m_item_rowObj.name, m_item_rowObj);
		m_item_rowObj.SetActive(_max > 0);

		foreach (GameObject _go in m_3_dicRow.Values)
		{
			if (_go != m_3_item_rowObj)
				Destroy(_go);
		}
		m_3_dicRow.Clear();
		m_3_dicRow.Add(m_3_item_rowObj.name, m_3_item_rowObj);
		m_3_item_rowObj.SetActive(_max > 0);

		for (int i=0 ; i < _max ; i++)
		{
			// 아이디
			_msg.NextToken();
			string _id		= _msg.NextToken();

			// 아이콘
			_msg.NextToken();
			string _icon	= _msg.NextToken();

			// 취합
			_msg.NextToken();

			// 상단바
			{
				// Rows are keyed and named Item_i, which is the name Click_URL uses to look up the
				// product id; each row stays hidden until ImageLoad has finished with it, and the
				// icons load one after another.
				string _key	= "Item_" + i;
				if(m_dicRow.ContainsKey(_key) == false)
				{
					GameObject _go = Instantiate(m_item_rowObj) as GameObject;
					_go.name = _key;
					
					_go.transform.parent = m_item_table.transform;
					_go.transform.localScale = m_item_table.transform.localScale;
					m_dicRow.Add(_key, _go);
				}
				if(m_dicProduct.ContainsKey(_key) == false)
				{
					m_dicProduct.Add(_key, _id);
				}
				m_dicRow[_key].SetActive(false);
				yield return StartCoroutine(ImageLoad(m_dicRow[_key], _icon));
			}
			
			// 창
			{
				string _key = "Item_" + i;
				if (m_3_dicRow.ContainsKey(_key) == false)
				{
					GameObject _go = Instantiate(m_3_item_rowObj) as GameObject;
					_go.name = _key;

					_go.transform.parent = m_3_item_table.transform;
					_go.transform.localScale = m_3_item_table.transform.localScale;
					m_3_dicRow.Add(_key, _go);
				}
				m_3_dicRow[_key].SetActive(false);
				// The window row loads an icon variant with _i inserted before the last dot, so
				// a/icon.png becomes a/icon_i.png; the URL must therefore contain a dot.
				yield return StartCoroutine(ImageLoad(m_3_dicRow[_key], _icon.Insert(_icon.LastIndexOf('.'), "_i")));
			}
		}

		// Auto-scrolling starts only after every icon request has finished.
		m_co_Wheel = StartCoroutine(Scroll_List());
		yield break;
	}
	
	
	/// <summary>
	/// Puts the loaded texture on the child named poster and shows the row only when loading
	/// succeeds; in both cases it flags the tables for relayout. A null URL does nothing, so the
	/// row stays hidden.
	/// </summary>
	IEnumerator ImageLoad(GameObject target, string url)
	{
		if (url != null)
		{
			yield return STM.I.Load_Texture(url,
				(STM.Texture2DResult result) =>
				{
					if(result.m_texture != null)
					{
						target.transform.Find("poster").gameObject.GetComponent<UITexture>().mainTexture = result.m_texture;
						target.SetActive(true);
					}
					else
					{
						target.SetActive(false);
					}
					m_tableRepaint = true;
				});

			// 진짜 중요 - 그림그리기 처리 꼭해야함
			yield return new WaitForEndOfFrame();
		}
	}



	//======================================================
	// 버튼
	//======================================================
	public void		Click_URL(GameObject _val_1)
	{
		// The clicked row's name is the key into m_dicProduct, so it must be a row built by
		// Check_List. Empty ids and ids containing "comingsoon" do nothing. A value that does not
		// start with http is treated as a store id and turned into a store link for the platform,
		// and the Android form is also used on unknown platforms.
		string _url = m_dicProduct[_val_1.name];
		if(string.IsNullOrEmpty(_url))
		{
			return;
		}
		if(_url.ToLower().Contains("comingsoon"))
		{
			return;
		}

		if (_url.Length < 4 || _url.Substring(0, 4).ToLower() != "http")
		{
			switch (Application.platform)
			{
			case RuntimePlatform.Android:
			default:
				_url = "market://details?id=" + _url + "&referrer=ow_" + G.BuildSettings.UrlEncodedProductName;
				break;
			case RuntimePlatform.IPhonePlayer:
				_url = "https://itunes.apple.com/app/id" + _url;
				break;
			}
		}
		
		if(string.IsNullOrEmpty(_url))
		{
			return;
		}

		// Logs the click, labelled as coming from the exit popup or the more-games popup, before
		// opening the link.
		Net_ST.I.Call_LogAdd(this, "크로스마케팅-" + (m_popup_type == POPUP_TYPE.EXIT ? "종료" : "모어게임"), 1);
		Application.OpenURL(_url);
	}

    public void     Click_OUR_COMPANY(GameObject _val_1)
    {
        // Records the click time so that OnApplicationPause can grant the visit reward when the
        // app resumes.
        m_clickTime = System.DateTime.Now;
        Application.OpenURL(G.BuildSettings.LinkUrl_OUR_COMPANY + "?referrer=ow_" + G.BuildSettings.UrlEncodedProductName);
    }

	public void		Press_URL()
	{
		// Stops auto-scrolling for the rest of the popup's life once the user presses the list;
		// later presses do nothing.
		if(m_co_Wheel == null)
		{
			return;
		}
		StopCoroutine(m_co_Wheel);
		m_co_Wheel = null;
	}

	//======================================================
	// 편안하게 종료
	//======================================================
	public void			Close()
	{
		// Ignored unless the popup is ready, so repeated taps during the closing tween have no
		// effect; otherwise it plays the closing tween forward.
		if (m_UI_SATATE != UI_STATE.READY_TOUCH)
			return;

		m_UI_SATATE = UI_STATE.CLOSE_ANI;
		this.GetComponent<UIPlayTween>().Play(true);
		Debug.Log("게임종료 닫기 요청");
	}


	//======================================================
	// 닫힘을 애니메이션 끝나고 발생하여
	//======================================================
	public void			Closed()
	{
		// Destroys the popup only once the shadow alpha is below 0.1, so a call made before the
		// fade-out ends is ignored.
		if(m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
		{
			m_UI_SATATE = UI_STATE.CLOSED;
			Destroy(gameObject);
		}
	}

    //======================================================
    // 유니
    //======================================================
    void						OnApplicationPause(bool isPaused)
    {
        // On resume, if the reward is due and the company link was clicked more than 5 seconds
        // earlier, it saves the next reward time one day ahead and opens a popup whose OK makes
        // CallBack add the gems. Every resume then pushes m_clickTime one day ahead, so only a
        // click made before this pause counts.
        if (isPaused == false)
        {
            if (m_reloadTime <= System.DateTime.Now)
            {
                if ((System.DateTime.Now - m_clickTime).TotalSeconds > 5)
                {
                    m_reloadTime = System.DateTime.Now.AddDays(1);
                    Net_ST.I.SAVETEXT("OTHER_GAME_NEXT_REWARD_TIME", m_reloadTime.ToString("yyyyMMddHHmmss"));
                    STM.I.PopupOk(this, this.transform, "보상 받기", "★  " + m_addGem, "CallBack", "ok_추천게임_방문보상");
                }
            }

            m_clickTime = System.DateTime.Now.AddDays(1);
        }
    }
}
