/*
 * Publishes two ServerProxyManager references, assigned in the inspector, through static
 * properties set in Awake. The Unsub helpers forward an unsubscribe to whichever manager is
 * present.
 */
using UnityEngine;

public class Servers : MonoBehaviour
{
    #pragma warning disable 0169, 0414
    [SerializeField] private ServerProxyManager LoginProxy;
    [SerializeField] private ServerProxyManager ForwardProxy;

    static private ServerProxyManager mLogin;
    static private ServerProxyManager mForward;

    static public ServerProxyManager Login { get { return mLogin; } }
    static public ServerProxyManager Forward { get { return mForward; } }

    #region Event Forwarding
    static public void UnsubLogin(UserMessage msg)
    {
        // Does nothing if Awake has not run yet or the field was left unassigned.
        if (Login != null)
            Login.Unsubscribe(msg);
    }
    static public void UnsubForward(UserMessage msg)
    {
        if (Forward != null)
            Forward.Unsubscribe(msg);
    }
    #endregion // Event Forwarding

    #region MonoBehaviour Overrides
    void Awake()
    {
        // Every instance overwrites the statics, so the last Servers to wake wins.
        mLogin = LoginProxy;
        mForward = ForwardProxy;
    }

    void OnDestroy()
    {

    }
    #endregion
}
