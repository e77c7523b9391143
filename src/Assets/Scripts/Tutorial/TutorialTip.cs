/*
 * Text and audio panel used by the tutorials. Set loads the localized string "tutorial_" + index,
 * for example tutorial_103, and plays the matching clip. FlyIn and FlyOut move and fade the panel.
 */
using UnityEngine;

public class TutorialTip : MonoBehaviour {
	public UILabel content;
		
	public void Set(int index, AudioSource src = null)
	{
		content.text = Localization2.GetBold("tutorial_" + index);
		
		if(src != null)
		{
			// Stopping first keeps a new tip's clip from overlapping the previous one.
			src.Stop();
			src.PlayOneShot(TutorialAudio.Get(index));
		}
	}
	
	/// <summary>
	/// Starts at toPos + delta with alpha 0, then moves to toPos while fading in over 0.2 s. For
	/// example, (0,400) with delta (0,300) starts at (0,700).
	/// </summary>
	public void FlyIn(Vector3 toPos, Vector2 delta)
	{
		Coroutines.Clear(gameObject, false);
		
		gameObject.SetActive(true);
		
		UIRect rect = GetComponent<UIRect>();
		
		if((bool)rect)
			rect.alpha = 0.0f;
		
		transform.localPosition = toPos + (Vector3)delta;
		
		OscillatePosition.Begin(gameObject, toPos, Vector3.zero);
		TweenAlpha.Begin(gameObject, 0.2f, 1.0f);
	}
	
	/// <summary>
	/// Moves by delta from the current position, fades over 0.3 s and deactivates after 0.3 s.
	/// </summary>
	public void FlyOut(Vector2 delta)
	{
		gameObject.SetActive(true);
		
		Vector3 toPos = transform.localPosition + (Vector3)delta;
		
		OscillatePosition.Begin(gameObject, toPos, Vector3.zero);
		TweenAlpha.Begin(gameObject, 0.3f, 0.0f);
		
		gameObject.DelayedDeactivate(0.3f);
	}
}
