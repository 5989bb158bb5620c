using UnityEngine;

public class ScriptPopupGachaDetail : MonoBehaviour
{
	/* ================================================================================================ */
	/* PUBLIC, PRIVATE VALIABLES																		*/
	/* ------------------------------------------------------------------------------------------------ */
	/** UI상태 */
	public	UI_STATE	m_UI_SATATE;
	/** 스프라이트 */
	public	AF_SPRITE_ANI	m_sprite;
	/** 뽑기 결과 팝업 */
	public GameObject	m_resultPopup;
	/** 뽑기 명 */
	public GameObject	m_titleLabel;
	/** 아이템 명 */
	public GameObject	m_textLabel;
	/** 쉐도우 */
	public GameObject	m_sprite_shadow;
	/* ------------------------------------------------------------------------------------------------ */
	/* EVENTS																							*/
	/* ================================================================================================ */
    /**
	 * 초기화 이벤트
	 */
	void Start()
	{
		m_UI_SATATE = UI_STATE.CREATED;
		m_sprite.gameObject.SetActive(true);
		m_resultPopup.SetActive(false);
	}

	public void Init(string _title, string _text)
	{
		m_titleLabel.GetComponent<UILabel>().text = _title;
		m_textLabel.GetComponent<UILabel>().text = _text;
	}

	/**
	 * 매프레임 업데이트
	 */
	void Update ()
	{
		switch (m_UI_SATATE)
		{
		case UI_STATE.CREATED:
			//처음에... 팝업 만든 후
			if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false) {
				m_UI_SATATE = UI_STATE.SHOW_LOOP_ANI;
			}
			break;
		case UI_STATE.SHOW_END_ANI:
			//열기 연출 종료 후 결과 표시
			if (m_sprite.m_isPause) {
				m_sprite.gameObject.SetActive(false);
				m_resultPopup.SetActive(true);
				m_UI_SATATE = UI_STATE.SHOW_RESULT;
			}
			break;
		case UI_STATE.SHOW_RESULT:
			//결과 연출 종료 후
			if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false) {
				m_UI_SATATE = UI_STATE.READY_TOUCH;
			}
			break;
		}
		//터치 가능 상태 이면
		if (m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			//닫힘 요청
			if (STM.I.Is_PRESS_BACK(this))
			{
				Close ();
			}
		}
	}
    /* PROCESS																							*/
	/* ------------------------------------------------------------------------------------------------ */
	/** Open 버튼 클릭 */
	public void	Button_Open()
	{
		//ㄱ. 보기 상태 아니면 반응 안함.
		if (m_UI_SATATE != UI_STATE.SHOW_LOOP_ANI) {return;}
		
		//ㄴ. 뚜껑 오픈 상태가 아니면 반응 안함.
		if (m_sprite.GetAnimationName() != "gacha_ani_loop") {return;}
		
		
		//ㄷ. 열기 연출
		m_UI_SATATE = UI_STATE.SHOW_END_ANI;
		m_sprite.SetAnimation(40008);
		m_sprite.m_isLoop = false;
	}
	/** 닫기 */
	public void Close()
	{
		if (m_UI_SATATE != UI_STATE.READY_TOUCH) {return;}
		m_UI_SATATE = UI_STATE.CLOSE_ANI;
		this.GetComponent<UIPlayTween>().Play(true);
		Debug.Log("뽑기상세 닫기 요청");
	}
	/** 닫힘 */
	public void Closed()
	{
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
		CREATED, OPEN_ANI, SHOW_LOOP_ANI, SHOW_END_ANI, SHOW_RESULT, READY_TOUCH, CLOSE_ANI, CLOSED,
	}
}
