/*
 * Shows the player's inventory as a table of item slots with a fill gauge, and opens a detail
 * popup for a clicked item. After the opening fade ends, Update calls LoadInven, which requests
 * the item definition table and the current inventory from Net_ST with this popup as the receiver.
 * Replies come back through Event: a successful INVEN_NOW reply builds the rows with SetLayout
 * from Net_ST.I.JSON_INVEN_NOW, while a failed reply shows an OK popup whose callback closes this
 * one. Each row is mapped to its slot JSON in m_dic_Items, which ItemDetail reads to total the
 * counts of an item.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class ScriptPopupInven : MonoBehaviour, MonoBehaviour_Event
{
	/* ================================================================================================ */
	/* PUBLIC, PRIVATE VALIABLES																		*/
	/* ------------------------------------------------------------------------------------------------ */
	/** UI상태 */
	public	UI_STATE	m_UI_SATATE;
	/** 팝업 쉐도우 */
	public	GameObject	m_sprite_shadow;
	/** 인벤 아이템 리스트 */
	public	GameObject	m_item_panel;
	/** 인벤 리스트 */
	public	GameObject	m_item_table;
	/** 인벤 아이템 리스트 ROW */
	public	GameObject	m_row_item;
	/** 게이지 슬롯 */
	public	GameObject 	m_gage_space;
	/** 인벤토리 상세페이지 */
	public	GameObject	m_ItemDetail;
	/** 초기 탭 */
	public	UIToggle	m_initTab;

	/// <summary>
	/// These gauge labels are set only through Link_Label and stay null until it is called.
	/// </summary>
	private UILabel m_Label_Gem;
	private UILabel	m_Label_Gold;
	private	UILabel m_Label_Heart;
	private UILabel m_Label_Heart_Sec;
	/** 테이블 갱신 요청 */
	private	bool	m_tableRepaint;
	/** 아이템 리스트 (아이템 버튼, 아이템 제이슨 데이터) */
	private	Dictionary<GameObject, JsonData> m_dic_Items = new Dictionary<GameObject, JsonData>();
	/* ------------------------------------------------------------------------------------------------ */
	/* EVENTS																							*/
	/* ================================================================================================ */
    /**
	 * 초기화 이벤트
	 */
	void Start()
	{
		m_UI_SATATE		= UI_STATE.CREATED;
		m_row_item.SetActive(false);
		// Makes the initial tab the one that starts selected.
		m_initTab.startsActive = true;
	}

	/**
	 * UI경고창 콜백 처리
	 * @param type_;String	콜백 명령 키
	 */
	public void CallBack(string _type)
	{
		Debug.Log("CallBack: "+_type);
		switch (_type)
		{
		// Matches the callback key passed to PopupOk in Event, so dismissing the error popup
		// closes the inventory.
		case "ok_인벤실패":
			Close();
			break;
		}
	}

	/**
	 * 매프레임 업데이트
	 */
	void Update ()
	{
		//리스트 갱신 요청
		if (m_tableRepaint == true)
		{
			m_tableRepaint = false;
			m_item_table.GetComponent<UITable>().Reposition();
			m_item_panel.GetComponent<UIScrollView>().ResetPosition();
		}
		switch (m_UI_SATATE)
		{
		case UI_STATE.CREATED:
			//처음에... 팝업 만든 후
			if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false) {
				m_UI_SATATE = UI_STATE.READY_TOUCH;
				// The state leaves CREATED in the same step, so LoadInven is called only once.
				LoadInven();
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
		switch (_msg_type)
		{
		case MSG_TYPE.INVEN_DB:
			// Only a failure of the definition table is handled here; the rows are built when the
			// INVEN_NOW reply arrives.
			if (_msg.NextToken() != "ok") {
				STM.I.PopupOk(this, this.transform, "인벤 정보 오류", "인벤토리 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_인벤실패");
			}
			break;
		case MSG_TYPE.INVEN_NOW:
			if (_msg.NextToken() == "ok") {
				SetLayout(0);
				m_UI_SATATE = UI_STATE.READY_TOUCH;
			} else {
				STM.I.PopupOk(this, this.transform, "인벤 정보 오류", "인벤토리 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_인벤실패");
			}
			break;
		default:
			STM.I.Default_Event(this, this.transform, _msg_type, _msg);
			// Any other message goes to STM's default handler, and touch input is enabled again
			// afterwards.
			m_UI_SATATE = UI_STATE.READY_TOUCH;
			break;
		}
	}

	/* PRIVATE																							*/
	/* ------------------------------------------------------------------------------------------------ */
	/**
	 * 인벤토리 데이터 로드
	 */
	private void LoadInven()
	{
		//ㄱ. 인벤 아이템값 정의 테이블 로-딩
		Net_ST.I.Call_InvenDB(this);
		//ㄴ. 인벤 현황 로-딩
		Net_ST.I.Call_InvenNow(this);
	}

	/* ------------------------------------------------------------------------------------------------ */
	/* PUBLIC																							*/
	/* ------------------------------------------------------------------------------------------------ */
    /** 게이지들 링크 */
	public void Link_Label(UILabel _Label_Gem, UILabel _Label_Gold, UILabel _Label_Heart, UILabel _Label_Heart_Sec)
	{
		m_Label_Gem		= _Label_Gem;
		m_Label_Gold	= _Label_Gold;
		m_Label_Heart	= _Label_Heart;
		m_Label_Heart_Sec = _Label_Heart_Sec;
		Debug.Log("Link:"+m_Label_Gem+":"+m_Label_Gold+":"+m_Label_Heart+":"+m_Label_Heart_Sec);
	}

	/** 레이아웃 갱신
	 * @param int	_tabIndex	탭 인덱스
	 */
		public void SetLayout(int _tabIndex)
	{
		m_tableRepaint = true;
		// ㄱ. 기존에 만들어진 아이템 삭제
		foreach(GameObject j_item in m_dic_Items.Keys)
		{
			j_item.SetActive(false);
			UnityEngine.Object.Destroy(j_item);
		}
		m_dic_Items.Clear();
		// ㄴ. 인벤토리 리스트 만들기
		try
		{
		    // "max" is the slot capacity and the length of "item_list" is the number of filled
		    // slots.
		    int maxSpace 	= (int)Net_ST.I.JSON_INVEN_NOW["max"];
		    int nowSpace 	= Net_ST.I.JSON_INVEN_NOW["item_list"].Count;
			// Multiplies before dividing in integers: with a width of 300 and 12 of 40 slots,
			// 300*12 = 3600 and 3600/40 = 90. A max of 0 throws DivideByZeroException, which is
			// caught below after the old rows were already destroyed, so the table is left empty.
			int gageWidth = m_gage_space.GetComponent<UISprite>().width * nowSpace / maxSpace;
			m_gage_space.transform.Find("sprite_공간_게이지").GetComponent<UISprite>().width = gageWidth;
			m_gage_space.transform.Find("label_공간_수치").GetComponent<UILabel>().text = nowSpace + "/" + maxSpace;
			// nowSpace counts slots, not item quantities, and it includes slots that are skipped
			// below.
			for (int i=0; i<nowSpace; i++)
			{
				JsonData invenSlotData = Net_ST.I.JSON_INVEN_NOW["item_list"][i];
				GameObject _item = Design_AttachSlot(invenSlotData);
				// A null result means the item id has no row in the client table; that slot gets
				// no row but still counts in the gauge.
				if (_item != null) {
					m_dic_Items.Add(_item, invenSlotData);
					_item.transform.parent 		= m_item_table.transform;
					_item.transform.localScale 	= m_item_table.transform.localScale;
					_item.SetActive(true);
				}
			}
		} catch (Exception e)
		{
			Debug.LogError("SetLayout 에러:"+e.Message);
		}
	}
	/** 인벤 슬롯 디자인 연결 한다. */
	private GameObject Design_AttachSlot(JsonData _obj)
	{
		
		int itemId = (int)_obj["id"];
		//ㄱ. 아이템 정의 정보 찾기
		int	itemTableKey = STM.I.Table_FindRow("item",0, itemId.ToString());
		if (itemTableKey == -1)
		{
			Debug.LogError("Design_AttachSlot 에러 {서버와 클라간 아이템 테이블 불일치 [id:"+itemId+"]}");
			return null;
		}
		//ㄹ. 그려질 기본 아이템 항목을 복사
		GameObject _sub_item = (GameObject)UnityEngine.Object.Instantiate(m_row_item);
		
		//ㄱ-1) 아이템 정보에서 아이템 명, 이미지 아틀라스, 이미지 스프라이트명 가져오기.
		string itemName = STM.I.Table_Text("item",4, itemTableKey);
		// Columns 4, 3 and 2 of the item row give the row name, the icon sprite name and the atlas
		// file under Resources/NguiAtlas.
		string spriteName = STM.I.Table_Text("item",3, itemTableKey);
		_sub_item.name 		= "Item_" + itemName;
		_sub_item.transform.Find("Label_갯수").GetComponent<UILabel>().text = _obj["count"].ToString();
		string fileName = "NguiAtlas/"+STM.I.Table_Text("item",2, itemTableKey);
		// Resources.Load returns null when no asset is found at that path, and the "as" cast gives
		// null for an asset that is not a UIAtlas.
		_sub_item.transform.Find("Sprite_아이콘").GetComponent<UISprite>().atlas = Resources.Load(fileName, typeof(UIAtlas)) as UIAtlas;
		_sub_item.transform.Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = spriteName;
		return _sub_item;
	}
	/** 아이템을 클릭 했을때 */
	public void ItemDetail(GameObject _obj)
	{
		if (m_UI_SATATE != UI_STATE.READY_TOUCH) {return;}
		// No detail popup opens until the price table has loaded.
		if (Net_ST.I.DIC_JSON_PRICE_DB == null) {return;}
		int itemID = (int)m_dic_Items[_obj]["id"];
		int invenCount = 0;
		// Adds up the counts of every slot with the same id: two slots of item 7 holding 5 and 3
		// give 8.
		foreach(JsonData j_obj in m_dic_Items.Values)
		{
			if (itemID == (int)j_obj["id"]) {
				invenCount += (int)j_obj["count"];
			}
		}

		GameObject aObject = (GameObject)UnityEngine.Object.Instantiate(m_ItemDetail);
		aObject.SetActive(true);
		aObject.transform.parent 		= this.transform;
		aObject.transform.localScale 	= this.transform.localScale;

		ScriptPopupInvenDetail aScript 	= aObject.GetComponent<ScriptPopupInvenDetail>();
		// The price lookup throws if the item id has no entry in DIC_JSON_PRICE_DB.
		aScript.InvenDetail_Init(this.gameObject, itemID, invenCount, Net_ST.I.DIC_JSON_PRICE_DB[itemID]);
	}
	/** 임시 코드 */
	public void Test()
	{
		// Rebuilds the rows from the inventory data last stored in Net_ST.
		SetLayout(0);
	}
	/** 닫기 */
	public void Close()
	{
		if (m_UI_SATATE != UI_STATE.READY_TOUCH) {return;}
		m_UI_SATATE = UI_STATE.CLOSE_ANI;
		this.GetComponent<UIPlayTween>().Play(true);
		Debug.Log("인벤 닫기 요청");
	}
	/** 닫힘 */
	public void Closed()
	{
		// Only removes the popup once the shadow alpha is below 0.1, so an earlier call does
		// nothing.
		if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f) {
			m_UI_SATATE = UI_STATE.CLOSED;
			Destroy(gameObject);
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
