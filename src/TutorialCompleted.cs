/*
 * Runs the end-of-tutorial sequence as one coroutine. It fades in a half-transparent background
 * and flies in tip 16 with its voice audio, then waits for OnScreenTapped. After the tap it flies
 * the tip out and fades the background back. Finally it marks Tutorials.completed, destroys itself
 * and its UI root, and unloads the TutorialEnd scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class TutorialCompleted : MonoBehaviour
{
	public AudioSource audioSrc;
	public GameObject tipWindowTemplate;
	public Transform uiRoot;
	public UIWidget background;
	bool mScreenTapped;

	void Start ()
	{
        Coroutines.Append(gameObject, Process(), "Process");
	}

	IEnumerable Process()
	{
		background.alpha = 0f;

		yield return CoroutineUtils.Wait(1f);

		TweenAlpha.Begin(background.gameObject, 0.3f, 0.5f);

		var tipWindowGO = (GameObject)Instantiate(tipWindowTemplate);
		tipWindowGO.transform.SetParent(uiRoot, false);
		var tipWindow = tipWindowGO.GetComponent<TutorialTip>();
		tipWindowGO.SetActive(false);

		yield return 0; // tipWindow.Awake()

		tipWindow.Set(16, audioSrc);
		tipWindow.FlyIn(Tutorials.TipWindowPosition, Tutorials.TipWindowDelta);

		// Cleared here so that a tap made before the tip appeared does not skip it.
		mScreenTapped = false;

		while (!mScreenTapped) yield return 0;

		tipWindow.FlyOut(new Vector2(-2048f, 0f));

        TweenAlpha.Begin(background.gameObject, 0.3f, 0);

		yield return CoroutineUtils.Wait(0.3f);

		Tutorials.completed = true;

		Destroy(gameObject);
		Destroy(uiRoot.gameObject);

        SceneManager.UnloadSceneAsync( "TutorialEnd" );
	}

	public void OnScreenTapped()
	{
		mScreenTapped = true;
	}
}
