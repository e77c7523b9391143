/*
 * Mode selection screen. Each of four buttons maps by array index to the GameMode with that value.
 * Button 1 opens the ladder flow, and the others queue directly. Buttons 2 and 3 start disabled
 * and are hidden in the agency build, and button 1 is locked below the ladder unlock level. The
 * static CurrentMode keeps the last chosen mode after this screen closes; it holds GameMode.Count
 * until a choice is made. A PlatoonCreate event moves on to battle preparation.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ModeSelection : UISystem
{
    public UIButton2[]  modeButtons;
    public UILabel      ladderUnlockLevel;
    public Transform    ladderHint;

    /// <summary>
    /// Static, so other screens can read the chosen mode after this object is gone.
    /// </summary>
    private static GameMode mCurrentMode = GameMode.Count;

    public static GameMode CurrentMode
    {
        get { return mCurrentMode; }
        set { mCurrentMode = value; }
    }

    void Start()
    {
        modeButtons[2].isEnabled = false;
        modeButtons[3].isEnabled = false;

        TransitionIn();


        if (Defines.AgencyVersion)
        {
            modeButtons[3].transform.parent.gameObject.SetActive(false);
            modeButtons[2].transform.parent.gameObject.SetActive(false);
        }


        // Below the unlock level the ladder button is disabled and the required level is shown.
        if (LocalAccount.Data.mLevel < Defines.LadderUnlockLevel)
        {
            modeButtons[1].isEnabled = false;
            ladderUnlockLevel.gameObject.SetActive(true);
            ladderUnlockLevel.text = string.Format(Localization2.GetBold("level_unlock"), Defines.LadderUnlockLevel.ToString());
        }
        else
        {
            ladderUnlockLevel.gameObject.SetActive(false);
        }

        // Platoon creation, from the team button or PrepareTeam, finishes through this event.
        Events.Subscribe(EventEnum.PlatoonCreate, OnTeamPrepareDone);
    }

    void OnDestroy()
    {
        SceneManager.UnloadSceneAsync("ModeSelection");
    }


    public override bool CheckGuide
    {
        get { return true; }
    }

    public override bool CheckHandbook
    {
        get { return true; }
    }

    public void OnButtonBack()
    {
        Remove();
    }

    public void OnButtonMode()
    {
        // Finds the pressed button by comparing names with the four entries; the first match wins,
        // so button names must be unique.
        for (int i = 0; i < 4; ++i)
        {
            if (UIButton2.current.name == modeButtons[i].name)
            {
                // Index 1 is the ladder: it shows the season bonus panel when mFinalBonus is 1,
                // otherwise the ladder panel. Every other index is cast straight to a GameMode and
                // queued.
                if (i==1)
                {
                    mCurrentMode = (GameMode)i;
                    if(LocalLadder.Data.mFinalBonus == 1)
                    {
                        LadderSeasonBonusPanel.Show();
                    }
                    else
                    {
                        LadderPanel.Show();
                    }
                }
                else
                {
                    Queue((GameMode)i);
                }
                break;
            }
        }
    }

    public void OnButtonDeathmatchWithTeam()
    {
        mCurrentMode = GameMode.Deathmatch;
        ServerUtils.PlatoonCreate(GameMode.Deathmatch);
    }

    protected override void TransitionIn()
    {
        UIHider.Hide(UIHider.Layer.BottomBar, true);
        Bokeh.SetIn();

        CheckLadderHint();

        UIHider.HideImmediately(transform, false);
        UIHider.Show(transform, false);
    }

    protected override void TransitionOut()
    {
        // Turns the hint off before the screen hides, so it doesn't stay visible while the screen
        // fades.
        if (ladderHint.gameObject.activeSelf)
            ladderHint.gameObject.SetActive(false);

        UIHider.Hide(transform);
        UIHider.Show(UIHider.Layer.BottomBar, true);
        Bokeh.Lift();

        Destroy(gameObject, 0.3f);
    }

    public static void Show()
    {
        SceneManager.LoadScene("ModeSelection", LoadSceneMode.Additive);
    }

    private void PrepareTeam(GameMode _mode)
    {
        mCurrentMode = _mode;

        if (_mode == GameMode.Competitive)
        {
            LadderPanel.Show();
        }
        else
        {
            // Reuses the current platoon when it already has this mode. Otherwise it leaves any
            // platoon and creates a new one, and completion arrives through the PlatoonCreate
            // event.
            if (LocalPlatoon.InPlatoon() && LocalPlatoon.Mode == (short)_mode)
            {
                OnTeamPrepareDone();
            }
            else
            {
                if (LocalPlatoon.InPlatoon())
                {
                    ServerUtils.PlatoonLeave();
                }

                ServerUtils.PlatoonCreate(_mode);
            }
        }
    }

    private void OnTeamPrepareDone()
    {
        BattlePreparation.Show();
    }

    private void Queue(GameMode _mode) 
    {
        mCurrentMode = _mode;

        Queueing.QueueUp(_mode);
    }

    private void CheckLadderHint()
    {
        bool showHint = false;
        // Shows the hint only the first time this screen opens at level 5 or above; the
        // PlayerPrefs flag hides it every time after.
        if (LocalAccount.Data.mLevel >= 5 && PlayerPrefs.GetInt("ladder_hint", 0) == 0)
        {
            showHint = true;
            PlayerPrefs.SetInt("ladder_hint", 1);
        }

        ladderHint.gameObject.SetActive(showHint);
    }
}
