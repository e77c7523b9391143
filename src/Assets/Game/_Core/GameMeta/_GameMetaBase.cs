/*
 * Base for game modes: it exposes the active mode through current, requires a network Synchronize,
 * and gives subclasses a hold-to-show scoreboard to call each frame.
 */
using UnityEngine;
using System.IO;

public abstract class GameMetaBase : MonoBehaviour
{
    public static GameMetaBase current;

    private Scoreboard mScoreboard;
    private bool mScoreboardHold = false;

    public abstract void Synchronize(BinaryReader br);

    /// <summary>
    /// Shows the scoreboard while the Scoreboard axis is above 0.1 and removes it once the axis
    /// drops below 0.1; mScoreboardHold keeps Show and Remove paired. It does nothing under touch
    /// control.
    /// </summary>
    protected void UpdateScoreboardDisplay()
    {
        if (Defines.TouchControl == false)
        {
            if (mScoreboardHold)
            {
                if (Input.GetAxis("Scoreboard") < 0.1f)
                {
                    mScoreboardHold = false;
                    mScoreboard.Remove();
                }
            }
            else
            {
                if (Input.GetAxis("Scoreboard") > 0.1f)
                {
                    mScoreboardHold = true;
                    mScoreboard = Scoreboard.Show(false);
                }
            }
        }
    }
}
