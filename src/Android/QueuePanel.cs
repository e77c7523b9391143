/*
 * Matchmaking queue screen. While open, it polls the server for queue status every two seconds and
 * shows the total count, and it counts whole seconds since TransitionIn. A matchup start freezes
 * the counter and locks the back button. The back button only sends a leave request; the panel
 * closes when the LeaveQueue event arrives, then returns to battle preparation if the player is
 * still in a platoon.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class QueuePanel : UISystem
{
    private static QueuePanel mInstance;
    public static QueuePanel instance
    {
        get { return mInstance; }
    }


    private const float     RequestInterval = 2.0f;

    public Transform        root;
    public UILabel          durationLabel;
    public UILabel          totalUserCount;
    public UIButton2        buttonBack;

    private UILabel[]       mUsercountByLevel;
    private UILabel[]       mUsercountByClass;

    private double          mStartTime;
    private int             mPrevDuration;
    private bool            mComplete;

    /// <summary>
    /// Starts at the interval so the first status request goes out on the first frame; TransitionIn
    /// resets it the same way.
    /// </summary>
    private float           mTimer = RequestInterval;

    void OnDestroy()
    {
        // Clears the static instance only if it still points here, so a newer panel's instance
        // isn't wiped.
        if (mInstance == this)
        {
            mInstance = null;
            Debug.Log("QueuePanel OnDestroyed");
        }

        SceneManager.UnloadSceneAsync("QueuePanel");
    }

    void Start()
    {
        mInstance = this;

        durationLabel.text = GameUtility.BoldItalic("0");

        TransitionIn();

        Servers.Forward.Subscribe(UserMessage.QueueStatus, OnMsgQueueStatus);

        Events.Subscribe(EventEnum.MatchupBegin,           OnMatchupBegin);
        Events.Subscribe(EventEnum.LeaveQueue,             OnLeaveQueue);
        // Announces the join only after this panel's own event handlers are subscribed.
        Events.Invoke(EventEnum.JoinQueue);

        SoundEffect.Play(SfxLibrary.Get("queue"));
    }

    void Update()
    {
        mTimer += Time.deltaTime;
        // Once more than two seconds have passed, the timer resets to zero and another status
        // request is sent.
        if (mTimer > RequestInterval)
        {
            mTimer = 0.0f;

            NetPacket ns = NetPacket.Create(UserMessage.QueueStatus, false);
            Servers.Forward.Send(ns, false);
        }

        if (!mComplete)
        {
            int seconds = (int)(RealTime.time - mStartTime);

            // The label is rewritten only when the whole-second value changes; 3.2 and 3.9 seconds
            // both show 3.
            if (seconds != mPrevDuration)
            {
                durationLabel.text = GameUtility.BoldItalic(seconds.ToString());
                mPrevDuration = seconds;
            }
        }
    }

    private void OnMatchupBegin()
    {
        mComplete = true;
        buttonBack.isEnabled = false;


        SoundEffect.Play(SfxLibrary.Get("queue_complete"));
    }

    private void OnLeaveQueue()
    {
        Bokeh.Lift();
        Remove();

        UIHider.Show(UIHider.Layer.BottomBar, true);


        if (LocalPlatoon.InPlatoon())
        {
            BattlePreparation.Show();
        }
    }

    private void OnMsgQueueStatus(BinaryReader br)
    {
        // The payload is read as a single 32-bit total.
        int total = br.ReadInt32();
        totalUserCount.text = GameUtility.BoldItalic(total.ToString());
    }

    public void OnButtonBack()
    {
        NetPacket ns = NetPacket.Create(UserMessage.LeaveQueue, false);
        Servers.Forward.Send(ns, false);
    }

    protected override void TransitionIn()
    {
        gameObject.SetActive(true);
        mTimer = RequestInterval;
        mStartTime = RealTime.time;

        UIHider.Hide(UIHider.Layer.BottomBar, true);
        Bokeh.SetIn();

        UIHider.HideImmediately(root, false);
        UIHider.Show(root, false);

        // Platoon members who aren't the leader can't leave the queue from here.
        if (LocalPlatoon.InPlatoon() && LocalPlatoon.LeaderID != LocalAccount.Data.mAccountID)
        {
            buttonBack.isEnabled = false;
        }
        else
        {
            buttonBack.isEnabled = true;
        }
    }

    protected override void TransitionOut()
    {
        UIHider.Hide(root);
        UIHider.Show(UIHider.Layer.BottomBar, true);
        Bokeh.Lift();

        Destroy(gameObject, 0.3f);
    }

    public static void Show()
    {
        SceneManager.LoadScene("QueuePanel", LoadSceneMode.Additive);
    }
}
