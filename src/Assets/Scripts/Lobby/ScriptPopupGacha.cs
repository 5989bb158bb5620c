/*
 * A lobby gacha popup: it requests a gacha type's reward list from the server, shows it as a
 * probability table, and spends play points to draw. Init stores the type and sends the request;
 * the reply comes back through Event as GACHA_MSG and GachaParsing turns it into table rows. A
 * GACHA reply opens a ScriptPopupGachaDetail with the drawn item and closes this popup. Update
 * moves the state from CREATED to READY_TOUCH once the shadow's TweenAlpha is no longer active and
 * enabled, and only READY_TOUCH accepts back presses, draws or Close.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ScriptPopupGacha : MonoBehaviour, MonoBehaviour_Event
{
	/* ================================================================================================ */
	/* PUBLIC, PRIVATE VALIABLES																		*/
	/* ------------------------------------------------------------------------------------------------ */
	/** UI상태 */
	public	UI_STATE m_UI_SATATE;
	/** 뽑기 상세 */
	public	GameObject	m_GachaDetail;
	/** 뽑기명 */
	public	UILabel	m_gacha_name;
	/** 팝업 쉐도우 */
	public	GameObject	m_sprite_shadow;
	/** 뽑기 확률 아이템 리스트 */
	public GameObject m_percent_button;
	/** 뽑기 확률 아이템 리스트 */
	public GameObject m_percent_panel;
	/** 뽑기 확률 아이템 리스트 */
	public GameObject m_item_panel;
	/** 뽑기 확률 표  */
	public GameObject m_item_table;
	/** 확률 아이템 리스트 ROW */
	public GameObject m_row_item;
	/** 뽑기리스트 */
	public List<GachaListInfo> infoList = new List<GachaListInfo>();
	/** 테이블 갱신 요청 */
	private bool	m_tableRepaint;
	/** 뽑기종류 */
	private string m_gacha_type = string.Empty;
	/* ------------------------------------------------------------------------------------------------ */
	/* EVENTS																							*/
	/* ================================================================================================ */
    /**
	 * 초기화 이벤트
	 */
	void Start()
	{
		m_UI_SATATE = UI_STATE.CREATED;
		m_row_item.SetActive(false);
		m_percent_panel.SetActive(false);
	}

	/**
	 * 초기화 함수
	 */
	public void Init(string _gacha_name, string _gacha_type)
	{
		m_gacha_name.text = _gacha_name;
		m_gacha_type = _gacha_type;
		
		LoadGachaList(m_gacha_type);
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
		case "ok_새메일":
			break;
		}
	}

	/* PROCESS																							*/
	/* ------------------------------------------------------------------------------------------------ */
	/**
	 * 매프레임 업데이트
	 */
	void Update ()
	{
		//리스트 갱신 요청
		if (m_tableRepaint == true)
		{
			m_tableRepaint = false;
			// The reposition waits for the next Update through m_tableRepaint, so it runs after
			// GachaParsing has added and activated every row.
			m_item_table.GetComponent<UITable>().Reposition();
			m_item_panel.GetComponent<UIScrollView>().ResetPosition();
		}
		switch (m_UI_SATATE)
		{
		case UI_STATE.CREATED:
			//처음에... 팝업 만든 후
			if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false) {
				m_UI_SATATE = UI_STATE.READY_TOUCH;
			}
			break;
		case UI_STATE.READY_TOUCH:
			break;
		}
		if (m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			// Back presses are checked only in READY_TOUCH, so they are ignored during the opening
			// fade and after Close has started.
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
		case MSG_TYPE.GACHA_MSG:
			GachaParsing(_msg);
			break;
		case MSG_TYPE.GACHA:
			string item_name = _msg.NextToken();
			Debug.Log(item_name);

			GameObject gachaOpen = (GameObject)UnityEngine.Object.Instantiate(m_GachaDetail);
			ScriptPopupGachaDetail detailScript = gachaOpen.GetComponent<ScriptPopupGachaDetail>();
			detailScript.Init(m_gacha_name.text+" 뽑기 결과", item_name);
			gachaOpen.SetActive(true);
			gachaOpen.transform.parent 		= this.transform.parent;
			gachaOpen.transform.localScale 	= this.transform.parent.localScale;
			
			// Close returns at once unless the state is READY_TOUCH, so the state is set here
			// first.
			m_UI_SATATE = UI_STATE.READY_TOUCH;
			Close();
			return;
		default:
			STM.I.Default_Event(this, this.transform, _msg_type, _msg);
			m_UI_SATATE = UI_STATE.READY_TOUCH;
			break;
		}
		// Every message that does not return early leaves the popup in READY_TOUCH.
		m_UI_SATATE = UI_STATE.READY_TOUCH;
	}
	/* PRIVATE																							*/
	/* ------------------------------------------------------------------------------------------------ */
	/**
	 * 뽑기 리스트 로드
	 */
	private void LoadGachaList(string _gacha_type)
	{
		Net_ST.I.Call_GachaInfo(this, _gacha_type);
	}
	/**
	 * 뽑기 리스트 파싱
	 */
	private void GachaParsing(MSG_paser msg)
	{
		//리스트 갱신 요청
		m_tableRepaint = true;

		Debug.Log("뽑기 리스트 겟.");
		// The reply holds a row count, then for each row a comma-separated list of "id:quantity"
		// pairs followed by a weight token.
		int size = int.Parse(msg.NextToken());
		for (int i=0; i<size; i++)
		{
			GachaListInfo listInfo = new GachaListInfo();

			string[] itemNumList = msg.NextToken().Split(',');
			foreach(string itemNum in itemNumList)
			{
				string[] Token = itemNum.Split(':');
				// ㄱ. 아이템 테이블 영역에 있는 아이템인지 확인
				int	itemTableKey = STM.I.Table_FindRow("item",0, Token[0]);
				if (itemTableKey != -1)
				{
					// ㄴ. 아이템 명과 수량 추가
					listInfo._ItemText += (listInfo._ItemText.Length == 0 ? string.Empty:", ") 
						+ STM.I.Table_Text("item", 4, itemTableKey) + " x" + Token[1];
				} else
				{
					// An unknown id is left out of the row text, but the row is still added with
					// its weight.
					Debug.LogWarning("InvenDetail_Init 에러 {서버와 클라간 아이템 테이블 불일치 [id:"+Token[0]+"]}");
				}
			}
			listInfo._Percent = msg.NextToken();
			infoList.Add(listInfo);
		}


		// The weights are summed so each one can be shown as a share; weights 10, 30 and 60 give a
		// total of 100 and shares of 10.0%, 30.0% and 60.0%.
		float total = 0f;
		for (int i=0; i<infoList.Count; i++) {
			total += int.Parse(infoList[i]._Percent);
		}

		for (int i=0; i<infoList.Count; i++)
		{
			try {
				GachaListInfo gachaInfo = infoList[i];

				// With weights 1 and 2, this gives 1/3*100, which is formatted as "33.3%", and
				// "66.7%" for the other row.
				float percent = float.Parse(gachaInfo._Percent) / total * 100;
				gachaInfo._Percent = string.Format("{0:F1}", percent)+"%";
				// Row numbers start at 1.
				GameObject _sub_row = Design_Init(i+1, (GameObject)UnityEngine.Object.Instantiate(m_row_item), gachaInfo);
				_sub_row.transform.parent 		= m_item_table.transform;
				_sub_row.transform.localScale 	= m_item_table.transform.localScale;
				_sub_row.SetActive(true);
			} catch (Exception e)
			{
				Debug.Log("ScriptPopupMail.파싱 ["+i+"]열 에러:"+e.Message);
				// The exception is logged with the row index and rethrown, so no later rows are
				// built.
				throw;
			}
		}
	}
	/** UI 항목 설정 */
	private GameObject Design_Init(int num, GameObject _row, GachaListInfo _obj)
	{
		// The row's child labels are found by name, so those names must match the row template.
		_row.transform.Find("Label_순번").GetComponent<UILabel>().text = num + " .";
		_row.transform.Find("Label_아이템").GetComponent<UILabel>().text = _obj._ItemText;
		_row.transform.Find("Label_확률").GetComponent<UILabel>().text = _obj._Percent;

		return _row;
	}

	/** 뽑기 시작 */
	public void OpenGacha()
	{
		//ㄱ. 준비 상태 아니면 반응 안함.
		if (m_UI_SATATE != UI_STATE.READY_TOUCH) {return;}
		
		//ㄴ. 플레이 인터벌 부족하면 반응 안함.
		if (STD.I.PLAYING_POINT < 100) {
			// A draw costs 100 points, and with fewer points the tap does nothing.
			return;
		}
		
		//ㄷ. 플레이 인터벌 사용
		STD.I.PLAYING_POINT = (STD.I.PLAYING_POINT - 100);
		// The result is clamped so the point count never drops below 0.
		if (STD.I.PLAYING_POINT < 0)
		{
			STD.I.PLAYING_POINT = 0;
		}
		
		Net_ST.I.Call_GachaUse(this, m_gacha_type);
	}

	/** 확률표 보기 */
	public void ShowTable()
	{
    	m_percent_button.SetActive(false);
		m_percent_panel.SetActive(true);

		// The popup moves up 240 units to make room for the panel. The button is hidden first, so
		// the shift can be triggered only once from it.
		transform.localPosition = transform.localPosition +  new Vector3(0, 240, 0);
	}

	/** 닫기 */
	public void Close()
	{
		if (m_UI_SATATE != UI_STATE.READY_TOUCH) {return;}
		m_UI_SATATE = UI_STATE.CLOSE_ANI;
		this.GetComponent<UIPlayTween>().Play(true);
		Debug.Log("뽑기 닫기 요청");
	}
	/** 닫힘 */
	public void Closed()
	{
		// Nothing happens until the shadow alpha is below 0.1. Only then is the popup marked
		// CLOSED and destroyed.
		if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f) {
			m_UI_SATATE = UI_STATE.CLOSED;
			Destroy(this.gameObject);
		}
	}
	/* STRUCTURES																							*/
	/* =P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P= */
	/** 뽑기리스트 */
	public class GachaListInfo
	{
		public string _ItemText = string.Empty;
		public string _Percent = "0";
	}
	/* PEOPERTIES																						*/
	/* =P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P=P= */
	/** UI 상태 */
	public enum UI_STATE
	{
		CREATED, READY_TOUCH, CLOSE_ANI, CLOSED,
	}
}
