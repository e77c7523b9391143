/*
 * Each frame, rotates the hull icon by the negated hull yaw and the cannon icon by that angle
 * minus GetYaw; the tank is taken from Player.controlled on the first Update.
 */
using UnityEngine;

public class OrientationDisplay : MonoBehaviour
{
    public UIWidget hull;
    public UIWidget cannon;

    Tank mTank;

    bool mInitialized;

    private void Initialize()
    {
        mInitialized = true;
        mTank = Player.controlled.tank;        
    }

    void Update()
    {
		if(!mInitialized)
		{
			Initialize();
		}

        float hullRot = -mTank.transform.localEulerAngles.y;
        float camRot = hullRot - mTank.GetYaw();
		
		cannon.transform.localEulerAngles = new Vector3(0f, 0f, camRot);	
		hull.transform.localEulerAngles = new Vector3(0f, 0f, hullRot);
    }
}
