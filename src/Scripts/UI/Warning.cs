/*
 * Shows a timed message in an additively loaded "Warning" scene. Show stores the text in a static
 * field and loads the scene unless an instance exists; Start reads that text into the label.
 * Update counts down from interval, fades the panel during the last fadingKickin seconds and
 * destroys the object when the time runs out; a click closes it early. OnDestroy unloads the
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Warning : MonoBehaviour 
{
    static string   mContent;
    static Warning  mInstance;

    public UILabel  label;
    public float    interval;
    public float    fadingKickin;
    float           mTimer;

    UIPanel         mPanel;

	// Use this for initialization
	void Start () 
    {
        label.text = GameUtility.Bold(mContent);
        mTimer = interval;
        mPanel = GetComponent<UIPanel>();

        mInstance = this;
	}

    void OnDestroy() 
    {
        mInstance = null;
        SceneManager.UnloadSceneAsync("Warning");
    }
	
	// Update is called once per frame
	void Update () 
    {
        mTimer -= Time.deltaTime;
        if(mTimer < fadingKickin)
        {
            // The fade is linear: with fadingKickin 1 and 0.5 seconds left, alpha is 0.5.
            mPanel.alpha = mTimer / fadingKickin;
        }
        if(mTimer < 0) 
        {
            DestroyImmediate(gameObject);
            mInstance = null;
        }
	}

    public void OnClick()
    {
        DestroyImmediate(gameObject);
        mInstance = null;
    }

    public static void  Show(string content)
    {
        // A Show call while a warning is on screen is ignored, so its text is dropped.
        if(mInstance)   return;
        mContent = content;

        SceneManager.LoadScene("Warning", LoadSceneMode.Additive);
    }
}
