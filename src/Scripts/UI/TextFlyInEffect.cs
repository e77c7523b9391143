/*
 * Shows a main and a complementary label that slide in from 400 units left of their end position
 * while fading in, and fades them out on request. The static calls use a single instance: Play
 * loads it from a Resources template when none exists, and Awake and OnDestroy keep the static
 * reference current. Play clears the coroutines queued on the object and queues a delayed play of
 * the main label. AddComplementary queues the second label only when an instance already exists,
 * so it needs an earlier Play. Fade starts the fade at once or after a delay.
 */
using UnityEngine;
using System.Collections;

public class TextFlyInEffect : MonoBehaviour 
{
    private static TextFlyInEffect mInstance;

    public UILabel main;
    public UILabel complementary;

	void Awake()
	{
		mInstance	= this;
	}
	
    void OnDestroy()
    {
        mInstance = null;
    }

    void PlayImpl(UILabel label, string text, Color col, float finalPos)
    {
        // Clears the label's coroutines so an earlier fade, including its delayed deactivation,
        // can't hide the new text.
        Coroutines.Clear(label.gameObject);
        Vector3 pos = label.transform.localPosition;
        pos.x = finalPos;
        pos.x -= 400;

        label.gameObject.SetActive(true);
        label.transform.localPosition = pos;
        label.text = text;
        label.color = col;
        label.alpha = 0.0f;

        // The label starts at finalPos - 400 with alpha 0, then moves to finalPos and fades to
        // full alpha over 0.4 seconds.
        pos.x += 400;
        OscillatePosition.Begin(label.gameObject, pos, Vector3.zero);
        TweenAlpha.Begin(label.gameObject, 0.4f, 1.0f);
    }

    void FadeImpl()
    {
        if(main.gameObject.activeSelf)  FadeLabel(main);
        if(complementary.gameObject.activeSelf) FadeLabel(complementary);
    }

    void FadeLabel(UILabel label)
    {
        Coroutines.Clear(label.gameObject);
        TweenAlpha.Begin(label.gameObject, 0.6f, 0.0f);
        // The deactivation delay matches the 0.6-second fade, so the label turns off just as it
        // becomes invisible.
        label.gameObject.DelayedDeactivate(0.6f);
    }

    IEnumerable DelayedPlay(UILabel label, string text, Color col, float finalPos, float wait)
    {
        yield return CoroutineUtils.Wait(wait);
        PlayImpl(label, text, col, finalPos);
    }
    
    public static void Play(string text, Color col, float delay = 0, float finalPos = 0)
    {
        if(mInstance == null)
        {
            GameObject go = Instantiate(Resources.Load("Templates/Common/UI/TextFlyInEffect") as GameObject) as GameObject;
            mInstance = go.GetComponent<TextFlyInEffect>();
        }

        // Both plays are queued on the instance object, so a new Play also cancels a complementary
        // play that hasn't started yet.
        Coroutines.Clear(mInstance.gameObject);
        Coroutines.Append(mInstance.gameObject, mInstance.DelayedPlay(mInstance.main, text, col, finalPos, delay), "DelayedPlayMain", 1);
    }

    public static void AddComplementary(string text, Color col, float delay = 0, float finalPos = -75)
    {
        if(mInstance != null)
        {
            Coroutines.Append(mInstance.gameObject, mInstance.DelayedPlay(mInstance.complementary, text, col, finalPos, delay), "DelayedPlaySub", 2);
        }
    }
    
    public static void PlayAndFade(string text, Color col, float wait, float finalPos = 0)
    {
        Play(text, col, 0, finalPos);
        Fade(wait);
    }

    public static void Fade()
    {
        if(mInstance != null)   mInstance.FadeImpl();
    }

    public static void Fade(float wait)
    {
        if(mInstance != null)   mInstance.gameObject.DelayedExecute(wait, mInstance.FadeImpl);
    }
}
