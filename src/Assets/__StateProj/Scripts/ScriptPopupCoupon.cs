/*
 * A coupon-entry popup that ignores input until the shadow sprite's TweenAlpha stops, then accepts
 * the back key and the use-coupon button. The button passes the input text through Net_ST.I.CPC
 * and sends it with Call_UseCoupon, and Event turns COUPON messages into a result popup chosen by
 * their first token. The m_UI_SATATE field gates these steps, and Close only acts in READY_TOUCH,
 * where it plays the closing tween. Closed destroys the popup only once the shadow alpha is below
 * 0.1.
 */
using UnityEngine;

public class ScriptPopupCoupon : MonoBehaviour, MonoBehaviour_Event
{

	public enum UI_STATE
	{
		CREATED, READY_TOUCH, CLOSE_ANI, CLOSED
	}
	/// <summary>
	/// Moves from CREATED to READY_TOUCH to CLOSE_ANI to CLOSED, except that a non-coupon message
	/// in Event forces it back to READY_TOUCH.
	/// </summary>
	public						UI_STATE				m_UI_SATATE;

	//======================================================
	// 원본 보관
	//======================================================
	public	GameObject			m_sprite_shadow;
	public	GameObject			m_textbox_coupon_id;

	//======================================================
	// 시작 끝
	//======================================================
	void Start()
	{
		// Starting in CREATED keeps Update and Close from acting until the opening tween ends.
		m_UI_SATATE = UI_STATE.CREATED;
	}
	//======================================================
	// 오류
	//======================================================
	public void			CallBack(string _type)
	{
		Debug.Log("CallBack: " + _type);
	}



	//======================================================
	// 동작
	//======================================================
	void Update()
	{

		//----------------------------------
		// 순서 맞추기
		//----------------------------------
		switch(m_UI_SATATE)
		{
		case UI_STATE.CREATED:
			TweenAlpha _tw = m_sprite_shadow.GetComponent<TweenAlpha>();
			// m_sprite_shadow must carry a TweenAlpha, or this line throws every frame.
			if(_tw.isActiveAndEnabled == false)
			{
				m_UI_SATATE = UI_STATE.READY_TOUCH;
			}
			break;

		case UI_STATE.READY_TOUCH:
			break;
		}

		//----------------------------------
		// 입력 및 상태
		//----------------------------------
		if(m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			// Checked only in READY_TOUCH, so a back press during the closing tween cannot restart
			// it.
			if(STM.I.Is_PRESS_BACK(this))
			{
				Close();
			}
		}
	}


	//======================================================
	// 세상의 모든 문자
	//======================================================
	public void				Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
		switch(_msg_type)
		{
		case MSG_TYPE.COUPON:
			{
				Debug.Log("[쿠폰]:" + _msg.GetText());
				string _type = _msg.NextToken();
				// A token matching no case shows no popup.
				switch (_type)
				{
				case "fake":
					STM.I.PopupOk(this, this.transform, "쿠폰등록 실패", "쿠폰 번호가 올바르지 않습니다.", null, null);
					break;
				case "dateover":
					STM.I.PopupOk(this, this.transform, "쿠폰등록 실패", "쿠폰의 유효기간이 만료되었습니다.", null, null);
					break;
				case "used":
					 STM.I.PopupOk(this, this.transform, "쿠폰등록 실패", "이미 사용된 쿠폰입니다", null, null);
					 break;
				case "already_pre":
                    // "already_pre" reads one more token and puts it into the message text.
                    STM.I.PopupOk(this, this.transform, "쿠폰등록 실패", "다른 ["+_msg.NextToken()+ "] 사전예약쿠폰을 이미 사용하셨습니다.", null, null);
					break;
				case "already_etc":
					STM.I.PopupOk(this, this.transform, "쿠폰등록 실패", "같은 종류의 쿠폰을 이미 사용하셨습니다.", null, null);
					break;

				case "success":
					STM.I.PopupOk(this, this.transform, "쿠폰등록 성공", "쿠폰이 정상 등록 되었습니다.\n메일함을 확인하세요", null, null);
					break;
				}
			}
			break;
		default:
			STM.I.Default_Event(this, this.transform, _msg_type, _msg);
			// Input reopens here even if the popup was still opening or closing.
			m_UI_SATATE = UI_STATE.READY_TOUCH;
			break;
		}
	}


	//======================================================
	// 버튼
	//======================================================
    public void			Click_UseCoupon()
	{
        string _coupon_code = Net_ST.I.CPC(m_textbox_coupon_id.GetComponent<UIInput>().value);
        Net_ST.I.Call_UseCoupon(this, _coupon_code);
	}


	//======================================================
	// 편안하게 종료
	//======================================================
	public void			Close()
	{
		// Repeated calls, or calls during the opening tween, return without effect.
		if (m_UI_SATATE != UI_STATE.READY_TOUCH)
			return;

		m_UI_SATATE = UI_STATE.CLOSE_ANI;
		this.GetComponent<UIPlayTween>().Play(true);
		Debug.Log("쿠폰 닫기 요청");
	}


	//======================================================
	// 닫힘을 애니메이션 끝나고 발생하여
	//======================================================
	public void			Closed()
	{
		// While the shadow alpha is 0.1 or higher, the popup stays alive and the state stays
		// CLOSE_ANI.
		if(m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
		{
			m_UI_SATATE = UI_STATE.CLOSED;
			Destroy(gameObject);
		}
	}

}
