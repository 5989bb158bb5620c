/*
 * Shows a rate-the-app popup. Its Never and Rate buttons save FIVE_STAR_VIEW as end and its After
 * button saves 0, and each then closes the popup; Rate also opens the store page for the platform.
 * Init_Callback stores an optional delegate, and Close attaches it to the closing tween's
 * onFinished so it runs after the fade-out, receiving m_Callback_return. Update enables input
 * after the shadow fade-in and maps the back key to Close, and Closed destroys the popup after the
 * shadow has faded.
 */
using UnityEngine;

public class ScriptPopupFiveStar : MonoBehaviour, MonoBehaviour_Event
{

	public enum UI_STATE
	{
		CREATED, READY_TOUCH, CLOSE_ANI, CLOSED
	}
	public						UI_STATE				m_UI_SATATE;

	//======================================================
	// 원본 보관
	//======================================================
	public	GameObject			m_sprite_shadow;
	/// <summary>
	/// Read by name through parameter 0 of the callback, so the field name must match the
	/// "m_Callback_return" string set in Close.
	/// </summary>
	public	string				m_Callback_return;

	//======================================================
	// 사용될 임시변수
	//======================================================
	private EventDelegate		m_Callback_Btn;

	/// <summary>
	/// Only stores the delegate; it is bound and attached later in Close, so calling this after
	/// Close has no effect.
	/// </summary>
	public void			Init_Callback(MonoBehaviour _sender, string _Ok_method, string _Ok_return)
	{
		if (_sender != null && _Ok_method != null)
		{
			m_Callback_return = _Ok_return;
			
			m_Callback_Btn = new EventDelegate(_sender, _Ok_method);
		}
	}



	void Start()
	{
		m_UI_SATATE = UI_STATE.CREATED;
	}
	void Update()
	{

		//----------------------------------
		// 순서 맞추기
		//----------------------------------
		switch(m_UI_SATATE)
		{
		case UI_STATE.CREATED:
			TweenAlpha _tw = m_sprite_shadow.GetComponent<TweenAlpha>();
			// Input is enabled only after the shadow's fade-in tween has disabled itself.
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
			if(STM.I.Is_PRESS_BACK(this))
			{
				Close();
			}
		}
	}
	public void			Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
	}
	



    public void  Button_NEVER()
    {
        Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", "end");
        this.Close();
    }
    public void Button_AFTER()
    {
        Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", "0");
        this.Close();
    }
	public void Button_RATING()
	{
		switch (Application.platform)
		{
		case RuntimePlatform.Android:
		default:
			// The Android store page is also used on unknown platforms.
			Application.OpenURL(G.BuildSettings.PatchUrl_GOOGLE);
			break;
		case RuntimePlatform.IPhonePlayer:
			Application.OpenURL(G.BuildSettings.PatchUrl_APPLE);
			break;
		}

        // 어차피 종료될꺼
        Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", "end");
        this.Close();
    }


	//======================================================
	// 편안하게 종료
	//======================================================
	public void			Close()
	{
		if (m_UI_SATATE != UI_STATE.READY_TOUCH)
			return;

		m_UI_SATATE = UI_STATE.CLOSE_ANI;
		this.GetComponent<UIPlayTween>().Play(true);
		// The callback is attached inside the state check, so it is added only once and runs when
		// the closing tween finishes.
		if (m_Callback_Btn != null)
		{
			m_Callback_Btn.parameters[0].obj = this.gameObject.GetComponent<ScriptPopupFiveStar>();
			m_Callback_Btn.parameters[0].field = "m_Callback_return";
			EventDelegate.Add(this.GetComponent<UIPlayTween>().onFinished, m_Callback_Btn);
		}
		Debug.Log("튜토리얼 닫기 요청");
	}


	//======================================================
	// 닫힘을 애니메이션 끝나고 발생하여
	//======================================================
	public void			Closed()
	{
		// Destroys the popup only once the shadow alpha is below 0.1, so an earlier call is
		// ignored.
		if(m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
		{
			m_UI_SATATE = UI_STATE.CLOSED;
			Destroy(gameObject);
		}
	}
}
