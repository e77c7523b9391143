using UnityEngine;

/* Script for setting the publisher information */
public class PublisherInformation : MonoBehaviour {

    /* List of available publishers */
    public enum Publisher {
        Nothing,
        Debug
    }

    /// <summary>
    /// Set by the most recent Awake; until an instance wakes, GetPublisher falls back to Nothing.
    /// </summary>
    static PublisherInformation mInstance = null;
	
	/* Publisher selection in unity editor */
	public Publisher publisher;

    void Awake () {
        mInstance = this;
    }

    /* Returning the currently selected publisher */
    public static Publisher GetPublisher() {
        if ( mInstance != null )
            return mInstance.publisher;

        return Publisher.Nothing;
    }

}
