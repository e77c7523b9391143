/*
 * Shows a loading screen while a scene and optional additive scenes load. Load stores the target
 * in a static field and switches to the AsyncLevelLoader scene; the loader's Start then loads the
 * target asynchronously and survives that load. AddRemote scenes load additively after the main
 * load, and the loader destroys itself only once Remove was called, progress reached 1 and every
 * additive load is done.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
public class LevelLoader : MonoBehaviour
{
	public float minInterval;
	public UILabel label;
	public GameObject background;
    public static bool removed = false;

	static string mNextLevel = string.Empty;
	static bool mRemovable = false;//whether it could be removed or not
    static bool mDisplayBackground;
	
	List<AsyncOperation> mAdditiveAsync = new List<AsyncOperation>();
	static List<string> mAdditives = new List<string>();
	AsyncOperation mAsync;

	float mProgression;

	float mLabelTimer;
	int mNumLabelDots;

	void Start()
	{
		// Kept alive so it can keep watching the target scene load that replaces the current one.
		DontDestroyOnLoad(gameObject);
        mRemovable = false;
		if (!string.IsNullOrEmpty(mNextLevel))
        {
			Debug.Log("Start LoadSceneAsync");
			mAsync = SceneManager.LoadSceneAsync(mNextLevel);
			mAsync.allowSceneActivation = true;
			Debug.Log("End LoadSceneAsync");
		}
		mNextLevel = string.Empty;
		label.text = string.Empty;
        background.SetActive(mDisplayBackground);

    }

	void Update()
	{
		UpdateLabelText();

		UpdateProgress();
        
		if( mAsync.isDone)
		{
			// All queued additives are started together once the main scene is done.
			if( mAdditives.Count > mAdditiveAsync.Count )
			{
				foreach( string additive in mAdditives )
				{
					mAdditiveAsync.Add(SceneManager.LoadSceneAsync(additive,LoadSceneMode.Additive));
				}
			}
			else
			{
				bool loadDone = true;
				foreach( AsyncOperation async in mAdditiveAsync )
				{
					loadDone &= async.isDone;
				}
				
				if( mRemovable && mProgression > 0.999f && loadDone )
				{
					if( mAdditives.Count > 0 )
					{
						mAdditiveAsync.Clear();
						mAdditives.Clear();
					}
					DestroyImmediate(gameObject);
					removed = true;
				}
			}
		}
	}

	void UpdateProgress()
	{
		float progress = 0;
		bool isDone = true;
		if (mAdditives.Count > 0)
		{
			float additiveProgress = 0;
			foreach (AsyncOperation op in mAdditiveAsync)
			{
				additiveProgress += op.progress;
				isDone &= op.isDone;
			}
			additiveProgress /= (float)mAdditives.Count;
			// Main and additive loads each weigh half; e.g. main 0.9 with additives at 0.9 and
			// 0.45 gives 0.45 + 0.3375 = 0.7875. Unstarted additives count as zero since the sum
			// divides by the queued count.
			progress = mAsync.progress * 0.5f + additiveProgress * 0.5f;
		}
		else
		{
			progress = mAsync.progress;
		}
		// Scales 0.9 up to 1.0.
		progress *= 1.1111112f;
		progress = Mathf.Clamp01(progress);
		// Lerp clamps its factor to 1, so mProgression takes the new value directly.
		mProgression = Mathf.Lerp(mProgression, progress, 10.0f);
	}

	void UpdateLabelText()
	{
		mLabelTimer += Time.deltaTime;
		if( mLabelTimer > 0.333f)
		{
			mLabelTimer = 0;
			// Cycles zero to three dots, one step about every third of a second.
			mNumLabelDots++;
			if( mNumLabelDots == 4 )
				mNumLabelDots = 0;
			string dotText = string.Empty;
			for( int i = 0; i != mNumLabelDots; i++)
			{
				dotText += '.';
			}
			label.text = dotText;
		}
	}
    /// <summary>
    /// preload the target level and unload the current level. 
    /// </summary>
    public static void Load(string level, bool withBackground = false)
	{
		mNextLevel = level;
        mDisplayBackground = withBackground;
        SceneManager.LoadScene("AsyncLevelLoader");
        removed = false;	
	}

	/// <summary>
	/// preload the target and additive a addition scene, wait util all is done before remove loader.
	/// </summary>
	public static void AddRemote(string level)
	{
		mAdditives.Add(level);
	}

    public static void Remove()
    {
        mRemovable = true;
    }
}
