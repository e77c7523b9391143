/*
 * Steps a three-stage control tutorial (movement, camera, fire) through a State enum that only
 * moves forward. Callers drive it with Advance, which moves to the next state, updates which tip
 * animations and helper lines are shown, and can play the matching voice line. Clean and Completed
 * share the branch that disables every tip and hides every helper line.
 */
using UnityEngine;

public class ControlTips : MonoBehaviour
{
	public enum State
	{
		Clean,
		Movement,
		Camera,
		Fire,
		Completed,
	}

	public UISpriteAnimation movementTips;
	public UISpriteAnimation cameraTips;
	public UISpriteAnimation fireTips;
    public UISprite lineHelperMove;
    public UISprite lineHelperCamera;
    public UISprite lineHelperFire;

	State mState;

	public State state { get { return mState; } }

	/// <summary>
	/// mState starts at Clean, so this first Visualize hides everything.
	/// </summary>
	void Start()
	{
		Visualize(mState);
	}

	/// <summary>
	/// Once the state is Completed, further calls change nothing, play no audio and return
	/// Completed.
	/// </summary>
	public State Advance(AudioSource src = null)
	{
		if (mState < State.Completed)
		{
			mState = (State)((int)mState + 1);
			Visualize(mState);

			if (src != null)
            {
                PlayAudio(mState, src);
            }
		}

		return mState;
	}

	void Visualize(State state)
	{
		switch (state)
		{
			case State.Movement:
                UIAnimation.SetActiveWithTransition(movementTips.gameObject, 0.2f);
				movementTips.ResetToBeginning();
				movementTips.enabled = true;
                cameraTips.enabled = false;
                fireTips.enabled = false;
                UIAnimation.SetActiveWithTransition(lineHelperMove.gameObject, 0.2f);
                break;

			// Each later stage fades out the previous tip and shows its own helper line. Helper
			// lines from earlier stages are left active.
			case State.Camera:
                movementTips.enabled = false;
                UIAnimation.SetActiveWithTransition(cameraTips.gameObject, 0.3f);
                UIAnimation.FadeOutIfNecessary(movementTips.gameObject, true, 0.3f);
				cameraTips.ResetToBeginning();
				cameraTips.enabled = true;
                fireTips.enabled = false;
                movementTips.enabled = false;
                UIAnimation.SetActiveWithTransition(lineHelperCamera.gameObject, 0.2f);
                break;

			case State.Fire:
                movementTips.enabled = false;
                UIAnimation.FadeOutIfNecessary(cameraTips.gameObject, true, 0.3f);
                UIAnimation.SetActiveWithTransition(fireTips.gameObject, 0.3f);
				fireTips.ResetToBeginning();
				fireTips.enabled = true;
                cameraTips.enabled = false;
                movementTips.enabled = false;
                UIAnimation.SetActiveWithTransition(lineHelperFire.gameObject, 0.2f);
                break;

			default:
                movementTips.enabled = false;
                cameraTips.enabled = false;
                fireTips.enabled = false;
                lineHelperMove.gameObject.SetActive(false);
                lineHelperCamera.gameObject.SetActive(false);
                lineHelperFire.gameObject.SetActive(false);
                break;
		}
	}

	void PlayAudio(State state, AudioSource src)
	{
		// Example: reaching Fire (value 3) plays TutorialAudio.Get(4). Reaching Completed only
		// stops the source.
		src.Stop();

		//0,无动作
		//1,教程中的文字语音，对应第二句，第三句，第四句，地图已开放语音
		if (state > State.Clean && state < State.Completed)
			src.PlayOneShot(TutorialAudio.Get((int)state+1));
	}
}
