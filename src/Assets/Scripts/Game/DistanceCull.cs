/*
 * Hides this object's MeshRenderer when its starting position lies more than 200 units in front of
 * the main camera, and shows it again under 185. The 15-unit gap stops the renderer from toggling
 * back and forth at the boundary. Checks run every 0.1 s. The static count tracks hidden renderers
 * and total tracks live instances. Setting on to false shows any hidden renderer again.
 */
using UnityEngine;

public class DistanceCull : MonoBehaviour
{
  public static bool on = true;
  public static int count;
  public static int total;

  private const float maxDistance = 200;
  private const float cushion = 15f;
  private const float checkInterval = 0.1f;

  private Vector3 mCenter;
  private float mTimer;

  private MeshRenderer mRenderer;
  private Camera mCam;

    void Awake()
    {
	    // Captured once, so an object that moves is still judged by where it was when it woke.
	    mCenter = transform.position;
	    ++total;
    }

    void OnDestroy()
    {
	    --total;
    }

	// Use this for initialization
	void Start ()
    {
		mCam = Camera.main;
        mRenderer = GetComponent<MeshRenderer>();
        if (!mRenderer || !mCam)
        {
	        enabled = false;
        }

        // Random initial phase spreads the instances' checks across different frames.
        mTimer = Random.Range(0f, checkInterval);
	}

    void Update()
    {
        if (!on)
        {
            if (!mRenderer.enabled)
            {
                mRenderer.enabled = true;
                --count;
            }
            return;
        }

        mTimer -= Time.deltaTime;
        if (mTimer < 0)
        {
	        mTimer = checkInterval;
	        Try();
        }
    }

    void Try()
    {
	    Vector3 viewSpace = mCam.WorldToScreenPoint(mCenter);
	    // Screen-point z is the depth in front of the camera. When the position is behind the
	    // camera, the current state is kept.
	    if (viewSpace.z > 0)
	    {
		    if (mRenderer.enabled)
		    {
			    bool cull = viewSpace.z > maxDistance;
			    if (cull)
			    {
				    mRenderer.enabled = false;
				    ++count;
			    }
		    }
		    else
		    {
			    bool show = viewSpace.z < (maxDistance - cushion);
			    if (show)
			    {
				    mRenderer.enabled = true;
				    --count;
			    }
		    }
	    }
    }
}
