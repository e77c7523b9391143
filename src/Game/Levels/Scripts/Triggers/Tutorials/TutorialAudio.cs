/*
 * Loads the voice clip named tutorial_<index>_<lowercased language> from the audio/vo bundle
 * through ABM.Load.
 */
using UnityEngine;

public class TutorialAudio : MonoBehaviour
{
	public TutorialAudio ()
	{
	}
	public static AudioClip Get (int index)
	{
		string path = "tutorial_" + index + "_";
        path += Localization2.language.ToLower();

        return ABM.Load<AudioClip>("audio/vo", path);
	}
}
