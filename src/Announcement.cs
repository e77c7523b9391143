/*
 * Shows a one-line message that scrolls across a background strip. The static Show stores the
 * message. If no instance exists, it loads the "Announcement" scene additively, and that scene's
 * Start shows the stored text; otherwise it passes the text to the live instance. ShowMsg fades
 * the background in, sizes the label to its text and tweens the label from off the right edge to
 * off the left edge over 25 seconds. When the tween finishes, it fades out, clears the text and
 * resets the flag that IsPlaying reports.
 */
using UnityEngine;

public class Announcement : MonoBehaviour
{
    private static Announcement mInstance;
    /// <summary>
    /// Kept static so the text set by Show survives until the additively loaded scene's Start reads
    /// it.
    /// </summary>
    static string mCurMsg = string.Empty;

    [SerializeField]
    UILabel content;
    [SerializeField]
    UIWidget background;

    bool mVisible = false;
    bool mIsShowing = false;

    const float SingleDuration = 25f;

    public static Announcement Instance
    {
        get
        {
            return mInstance;
        }
    }

    public bool Visible
    {
        get
        {
            return mVisible;
        }
        set
        {
            mVisible = value;

            if (mVisible)
            {
                FadeIn();
            }
            else
            {
                FadeOut();
            }
        }
    }

    public static bool IsPlaying
    {
        get
        {
            // False when no instance exists, as well as when no scroll is in progress.
            return null != mInstance && mInstance.mIsShowing;
        }
    }

    void Awake()
    {
        mInstance = this;
    }

    void OnDestroy()
    {
        mInstance = null;
    }

    void Start()
    {
       
        ShowMsg(mCurMsg);
    }

    public static void Show(string msg)
    {
        mCurMsg = msg;     

        if (null == mInstance)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Announcement", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
        else
        {
            mInstance.ShowMsg(mCurMsg);
        }
    }

    public void ShowMsg(string msg)
    {
        mIsShowing = true;

        FadeIn();
        content.text = msg;
        content.AssumeNaturalSize();

		float txtWidth = content.width;
		// The start X puts the label's left edge on the background's right edge: a 800-wide
		// background and a 400-wide label give 400 + 200 = 600 at the start and -600 at the end.
		float startPointX = background.width * 0.5f + txtWidth * 0.5f;

		Vector3 beginPos = new Vector3 (startPointX, content.transform.localPosition.y, content.transform.localPosition.z);
		Vector3 endPos = new Vector3 (-startPointX, content.transform.localPosition.y, content.transform.localPosition.z);

        content.transform.localPosition = beginPos;
        // The finish callback only fades out and resets state; calling ShowMsg again mid-scroll
        // restarts the tween from beginPos with the new text.
        TweenPosition.Begin(content.gameObject, SingleDuration, endPos, false).SetOnFinished( () =>
        {            
            FadeOut();
            content.text = string.Empty;
            mIsShowing = false;
        });
    }

    void FadeOut()
    {
        TweenAlpha.Begin(background.gameObject, 0.5f, 0f);
    }

    void FadeIn()
    {
        TweenAlpha.Begin(background.gameObject, 0.5f, 1f);
    }
}
