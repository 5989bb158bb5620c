/*
 * Runs a 3, 2, 1, Go countdown, advancing one step each time TweenDone is called and replaying the
 * scale tween. While the count is running, Update holds GameManager.gameStarted at false. After
 * the last step it sets the flag to true and deactivates itself.
 */
using UnityEngine;

public class MazeStartCountdown : MonoBehaviour
{
    public TweenScale tween;
    public UILabel lblCount;

    int step = 3;

    public void Init()
    {
        gameObject.SetActive(true);
        step = 3;
        lblCount.text = step.ToString();
        lblCount.gameObject.SetActive(true);
        gameObject.SetActive(true);
        tween.enabled = true;
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    public void Cancle()
    {
        gameObject.SetActive(false);
        step = 3;
    }

    /// <summary>
    /// Traced from Init's 3, successive calls show 2, 1 and "Go". The fourth call reaches -1, which
    /// hides the label, stops the tween and starts the game.
    /// </summary>
    public void TweenDone()
    {
        step--;
        switch (step)
        {
            case 1:
            case 2:
            case 3:
                lblCount.text = step.ToString();
                break;
            case 0:
                lblCount.text = "Go";
                break;
            case -1:
                lblCount.gameObject.SetActive(false);
                tween.enabled = false;
                Singleton<GameManager>.Instance.gameStarted = true;
                break;
        }
        tween.ResetToBeginning();
        tween.PlayForward();
    }

	void Start ()
    {
		
	}

    /// <summary>
    /// This re-asserts the flag every frame, so other code cannot start the game early. Cancle
    /// deactivates the object, which also stops these updates.
    /// </summary>
    void Update()
    {
        if (step > -1)
        {
            Singleton<GameManager>.Instance.gameStarted = false;
        }
        else
        {
            Singleton<GameManager>.Instance.gameStarted = true;
            gameObject.SetActive(false);
        }
    }
}
