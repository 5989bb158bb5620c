/*
 * Shows guide hints built from alpha, position and scale tweens. Each public hint call first
 * rewinds every assigned tween and shows this object and its center marker, then plays only the
 * tweens that hint needs. DisableObject hides both again.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuiderController : MonoBehaviour {
    public TweenAlpha alpha;
    public TweenPosition pos;
    public TweenScale scale;
    public Transform center;





    /// <summary>
    /// Disables and rewinds each assigned tween so a hint starts from its first frame even if
    /// another hint was playing. Callers enable the tweens they need only after this.
    /// </summary>
    void Init() {
        if (center != null) {
            center.gameObject.SetActive (true);
        }

        if (alpha != null) {
            alpha.enabled = false;
            alpha.ResetToBeginning ();
        }

        if (pos != null) {
            pos.enabled = false;
            pos.ResetToBeginning ();
        }

        if (scale != null) {
            scale.enabled = false;
            scale.ResetToBeginning ();
        }

        this.gameObject.SetActive (true);
    }

    public void ClickPosition(Vector3 globalPosition) {
        
        Init ();

        scale.enabled = true;
        scale.PlayForward ();

        alpha.enabled = true;
        alpha.PlayForward ();

        if (center != null) {
            center.position = globalPosition;
        }
    }

    public void WrongGuide() {
        Init ();
        alpha.enabled = true;
        alpha.PlayForward ();
    }

    public void SwipeGuide(Vector3 from, Vector3 to) {
        Init ();

        // The endpoints are set after the rewind, so this swipe travels from the given start point
        // to the given end point.
        pos.from = from;
        pos.to = to;

        pos.enabled = true;
        pos.PlayForward ();

        alpha.enabled = true;
        alpha.PlayForward ();
    }

    public void DisableObject() {
        this.gameObject.SetActive (false);
        if (center != null) {
            center.gameObject.SetActive (false);
        }
    }


	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
