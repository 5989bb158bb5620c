using UnityEngine;

// Prefabs/PopupExtraTime and Prefabs/PopupExtraMove: once a stage, when time or moves run out, offers more of them.
// Accept adds them and play goes on; decline ends the stage as failed.
public class ScriptPopupExtra : MonoBehaviour {
	public enum UI_STATE : int {
		CREATED = 0,
		READY_TOUCH,
		CLOSE_ANI,
		CLOSED
	};

	public UI_STATE m_UI_SATATE;
	public GameObject m_sprite_shadow;
	public bool isMove;			// PopupExtraMove: moves, PopupExtraTime: seconds
	public int amount;

	void Start() {
		m_UI_SATATE = UI_STATE.CREATED;
	}

	void Update() {
		if (m_UI_SATATE == UI_STATE.CREATED && m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false) {
			m_UI_SATATE = UI_STATE.READY_TOUCH;
		}
		if (m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this)) {
			Decline();
		}
	}

	public void Accept() {
		if (m_UI_SATATE != UI_STATE.READY_TOUCH) {
			return;
		}
		GameManager manager = GameManager.Instance;
		if (isMove) {
			manager.moveTotal += amount;
		} else {
			manager.timeTotal += amount;
		}
		manager.isPaused = false;
		Close();
	}

	public void Decline() {
		if (m_UI_SATATE != UI_STATE.READY_TOUCH) {
			return;
		}
		GameManager.Instance.isPaused = false;
		GameManager.Instance.GameOver();
		Close();
	}

	void Close() {
		m_UI_SATATE = UI_STATE.CLOSE_ANI;
		GetComponent<UIPlayTween>().Play(true);
	}

	public void Closed() {
		m_UI_SATATE = UI_STATE.CLOSED;
		Destroy(gameObject);
	}
}
