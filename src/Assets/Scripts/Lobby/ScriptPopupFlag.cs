/*
 * Shows a scrollable list of flag sprites taken from an NGUI atlas and stores the one the player
 * picks as the global country code. Start hides the row template and builds the list through
 * SetLayout, which clones the template once per flag and asks Update to lay out the table on a
 * later frame. Update keeps the list panel above the popup and accepts the back button only after
 * the shadow's opening fade has stopped. A click on a row goes through ClickFlag to Close, which
 * starts the closing tween; Closed then destroys the popup once the shadow has faded.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ScriptPopupFlag : MonoBehaviour, MonoBehaviour_Event
{
	/* ================================================================================================ */
	/* PUBLIC, PRIVATE VALIABLES																		*/
	/* ------------------------------------------------------------------------------------------------ */
	/** UI상태 */
	public	UI_STATE	m_UI_SATATE;
	/** 팝업 쉐도우 */
	public	GameObject	m_sprite_shadow;
	/** 패널: 언어 아이템 리스트 */
	public	GameObject	m_lang_item_panel;
	/** 테이블: 언어 아이템 리스트 */
	public	GameObject	m_lang_item_table;
	/** 언어 아이템 리스트 ROW */
	public	GameObject	m_RowBase_item;
	/** 테이블 갱신 요청 */
	private	bool		m_tableRepaint;
	/** 언어 아이템 리스트 */
	private	Dictionary<GameObject, string> m_dic_Items = new Dictionary<GameObject, string>();
	/** 언어 아이템 리스트 */
	private	Dictionary<GameObject, string> m_dic_ids = new Dictionary<GameObject, string>();
	/* ------------------------------------------------------------------------------------------------ */
	/* EVENTS																							*/
	/* ================================================================================================ */
    /**
	 * 초기화 이벤트
	 */
	void Start()
	{
		m_UI_SATATE		= UI_STATE.CREATED;
		// The template stays inactive so that only its clones show in the table; each clone is
		// activated after it is set up.
		m_RowBase_item.SetActive(false);
		SetLayout();
	}
	/**
	 * 매프레임 업데이트
	 */
	void Update ()
	{
		//팝업보다 유순히 위에 있도록 체크.
		if (this.GetComponent<UIPanel>().depth >= m_lang_item_panel.GetComponent<UIPanel>().depth)
		{
			// Keeps the list drawn above the popup's own panel: with a popup depth of 5 and a list
			// depth of 5 or less, the list becomes 6.
			m_lang_item_panel.GetComponent<UIPanel>().depth = this.GetComponent<UIPanel>().depth+1;
		}
		//리스트 갱신 요청
		if (m_tableRepaint == true)
		{
			// The flag is cleared first so that each SetLayout call causes one reposition and one
			// scroll reset, made on the frame after the rows were built.
			m_tableRepaint = false;
			m_lang_item_table.GetComponent<UITable>().Reposition();
			m_lang_item_panel.GetComponent<UIScrollView>().ResetPosition();
		}
		switch (m_UI_SATATE)
		{
		case UI_STATE.CREATED:
			//처음에... 팝업 만든 후
			if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false) {
				// Input is accepted only once the shadow's TweenAlpha is no longer active and
				// enabled, which is when the opening fade is over.
				m_UI_SATATE = UI_STATE.READY_TOUCH;
			}
			break;
		case UI_STATE.READY_TOUCH:
			break;
		}
		if (m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			if (STM.I.Is_PRESS_BACK(this))
			{
				Close ();
			}
		}
	}
    /**
	 * 이벤트 함수
	 * @param MSG_TYPE	_msg_type	메세지 타입
	 * @param MSG_paser	_msg		메세지
	 */
	public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
	}
	/* ================================================================================================ */
	/* PUBLIC																							*/
	/* =P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P= */
	/* ------------------------------------------------------------------------------------------------ */
	/** 언어 변경 리스트의 레이아웃 갱신 */
	public void SetLayout()
	{
		m_tableRepaint = true;
		//ㄱ. 기존에 만들어진 아이템 삭제
		foreach(GameObject sub_item in m_dic_Items.Keys)
		{
			// Destroy takes effect only at the end of the frame, so rows are deactivated first to
			// drop out of view at once.
			sub_item.SetActive(false);
			UnityEngine.Object.Destroy(sub_item);
		}
		m_dic_Items.Clear();
		m_dic_ids.Clear();
		//ㄴ. 지역코드(국기) 아이템 리스트 만들기
		try
		{
			UIAtlas mAtlas = m_RowBase_item.GetComponent<UISprite>().atlas;
			// Rows for these names are made first and in this order, even if the atlas has no
			// sprite of that name; the atlas loop below skips them, so each name gets only one
			// row.
			List<string> ignoreNames = new List<string>{
				"none","us","in","gb","de","fr","kr","br","jp","ca","tw","ru","cn"
			};

			foreach(string ignoreName in ignoreNames)
			{
				GameObject newItem = (GameObject)UnityEngine.Object.Instantiate(m_RowBase_item);
				newItem.transform.parent 		= m_lang_item_table.transform;
				newItem.transform.localScale 	= m_lang_item_table.transform.localScale;
				newItem.name					= "Item_"+ignoreName;
				newItem.GetComponent<UISprite>().spriteName = ignoreName;
				m_dic_Items.Add(newItem, newItem.name);
				m_dic_ids.Add(newItem, ignoreName.ToString());
				newItem.SetActive(true);
			}

			// All remaining atlas sprites follow in the order of the atlas sprite list.
			foreach(UISpriteData spriteData in mAtlas.spriteList)
			{
				if(ignoreNames.Contains(spriteData.name))
				{
					continue;
				}

				GameObject _sub_item = (GameObject)UnityEngine.Object.Instantiate(m_RowBase_item);
				_sub_item.transform.parent 		= m_lang_item_table.transform;
				_sub_item.transform.localScale 	= m_lang_item_table.transform.localScale;
				_sub_item.name					= "Item_" + spriteData.name;
				_sub_item.GetComponent<UISprite>().spriteName = spriteData.name;
				m_dic_Items.Add(_sub_item, _sub_item.name);
				m_dic_ids.Add(_sub_item, spriteData.name);
				_sub_item.SetActive(true);
			}
		} catch (Exception e)
		{
			// If an exception is thrown partway through, the rows made before it stay in the
			// table.
			UnityEngine.Debug.LogError("SetLayout 에러:"+e.Message);
		}
	}
    /** 언어를 선택한다. */
	public void ClickFlag(GameObject _select)
	{
		STM.I.Lang_X = -1;
		// _select must be a row made by SetLayout, or the dictionary lookup throws; the id is
		// lowercased before it is stored and saved under "SELECT_FLAG".
		Net_ST.I.m_FLAG = m_dic_ids[_select].ToLower();		// 글로벌 적용 국가코드를 변경
		Net_ST.I.SAVETEXT("SELECT_FLAG", Net_ST.I.m_FLAG);
		// Close does nothing unless the popup is in READY_TOUCH.
		Close();
	}
	/** 닫기 */
	public void Close()
	{
		if (m_UI_SATATE != UI_STATE.READY_TOUCH) {return;}
		m_UI_SATATE = UI_STATE.CLOSE_ANI;
		this.GetComponent<UIPlayTween>().Play(true);
	}
	/** 닫힘 */
	public void Closed()
	{
		// Only removes the popup once the shadow alpha is below 0.1, so a call made while the fade
		// is still running has no effect.
		if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f) {
			m_UI_SATATE = UI_STATE.CLOSED;
			Destroy(this.gameObject);
		}
	}

	/* PEOPERTIES																						*/
	/* =P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P= */
	/** UI 상태 */
	public enum UI_STATE
	{
		CREATED, READY_TOUCH, CLOSE_ANI, CLOSED,
	}
}
