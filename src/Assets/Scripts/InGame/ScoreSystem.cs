/*
 * Redraws a progress bar and label every frame from GameManager: remaining moves in move mode,
 * otherwise remaining time with a countdown of the character's extra time.
 */
using UnityEngine;

public class ScoreSystem : MonoBehaviour
{
    public UIProgressBar progress;
    public UILabel      label;
    private GameManager manager;

    void Update()
    {
        if (manager == null)
        {
            manager = Singleton<GameManager>.Instance;
        }

        if (manager.IsMoveMode)
        {
            // For example, 40 total and 10 used give a bar of 0.75 and the label 30 / 40.
            progress.value = (float)(manager.moveTotal - manager.moveUsed) / (float)manager.moveTotal;
            label.text = (manager.moveTotal - manager.moveUsed).ToString() + " / " + manager.moveTotal.ToString();
        }
        else
        {
            progress.value = (manager.timeTotal - manager.timeElapsed) / (manager.timeTotal - manager.character.additionalTime);

            float elapsed = manager.timeElapsed;
            // Shows the extra time left to one decimal, then blanks the label once it runs out.
            if (manager.character.additionalTime > elapsed)
            {
                label.text = (manager.character.additionalTime - elapsed).ToString("F1");
            }
            else
            {
                label.text = string.Empty;
            }
        }
    }
}
