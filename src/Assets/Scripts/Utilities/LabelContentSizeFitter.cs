/*
 * Resizes the attached UILabel to fit its text every frame, in edit mode as well as in play mode.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(UILabel))]
public class LabelContentSizeFitter : MonoBehaviour
{
    UILabel content;

	void Awake ()
    {
        content = GetComponent<UILabel>();
	}
	
	void Start ()
    {
        
	}

    void Update()
    {
        content.AssumeNaturalSize();
    }
}
