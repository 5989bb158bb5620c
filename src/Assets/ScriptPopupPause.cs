using UnityEngine;

// Prefabs/PopupPause: the clock stands while it is open; resume goes on.
public class ScriptPopupPause : MonoBehaviour {
	public enum UI_STATE : int {
		CREATED = 0,
		READY_TOUCH,
		CLOSE_ANI,
		CLOSED
	};

	public UI_STATE m_UI_SATATE;
	public GameObject m_sprite_shadow;

	void Start() {
		m_UI_SATATE = UI_STATE.CREATED;
		GameManager.Instance.isPaused = true;
	}

	void Update() {
		if (m_UI_SATATE == UI_STATE.CREATED && m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false) {
			m_UI_SATATE = UI_STATE.READY_TOUCH;
		}
		if (m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this)) {
			Resume();
		}
	}

	public void Resume() {
		if (m_UI_SATATE != UI_STATE.READY_TOUCH) {
			return;
		}
		GameManager.Instance.isPaused = false;
		m_UI_SATATE = UI_STATE.CLOSE_ANI;
		GetComponent<UIPlayTween>().Play(true);
	}

	public void Closed() {
		m_UI_SATATE = UI_STATE.CLOSED;
		Destroy(gameObject);
	}
}
