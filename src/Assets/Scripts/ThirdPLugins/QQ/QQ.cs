/*
 * Singleton that keeps a persistent GameObject named "QQ" and attaches one QQGameOpenAPI component
 * to it per login.
 */
using UnityEngine;

public class QQ
{
    private static readonly QQ instance = new QQ();
    protected GameObject mGameObject;
    protected QQGameOpenAPI mAPI;

    /// <summary>
    /// An explicit static constructor makes the runtime set up instance on first use of the class.
    /// </summary>
    static QQ() { }

    private QQ() { }

    public static QQ Instance
    {
        get
        {
            return instance;
        }
    }

    public void Login(string openID, string openKey)
    {
        if (this.mGameObject == null)
        {
            this.mGameObject = new GameObject("QQ");
            Object.DontDestroyOnLoad(this.mGameObject);
        }

        if (this.mAPI != null)
        {
            // Destroy is deferred to the end of the frame, so the old component briefly exists
            // alongside the new one.
            Object.Destroy(this.mAPI);
        }
        this.mAPI = this.mGameObject.AddComponent<QQGameOpenAPI>();
        this.mAPI.SetOpenID(openID);
        this.mAPI.SetOpenKey(openKey);
    }

    public void Logout()
    {
        if (this.mAPI != null)
        {
            Object.Destroy(this.mAPI);
        }
        this.mAPI = null;
    }

    public bool IsLoggedIn()
    {
        // Only tests mAPI; a component destroyed elsewhere also compares equal to null through
        // Unity's equality.
        return this.mAPI != null;
    }

    public QQGameOpenAPI GetAPI()
    {
        return this.mAPI;
    }
}
