/*
 * Shows edge-of-screen arrows toward allied players, and toward enemies that are marked, when they
 * lie outside the camera's view. Each frame every pooled sprite is hidden first. Then one sprite
 * per off-screen target is taken from the pool, coloured green or red, clamped to the border and
 * rotated. The pool grows by cloning the template and never shrinks.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerArrow : MonoBehaviour
{
    public UISprite arrowTemplate;
    
    private Camera mCam;

    private List<UISprite> mPool = new List<UISprite>();

    private void Start()
    {
        // The template itself is the first pool entry, so it is reused as an arrow.
        mPool.Add(arrowTemplate);
        arrowTemplate.enabled = false;
    }

	private void Update ()
	{
        if(mCam == null)
		{            
            mCam = Camera.main;
		}

        if(Player.controlled == null)
        {
            return;
        }

        if(mCam != null)
        {
            foreach(UISprite key in mPool)
            {
                key.enabled = false;
            }

            int team = Player.controlled.generalInfo.mTeam;

            foreach(Player player in Player.map.Values)
            {
                if(player == Player.controlled)
                {
                    continue;
                }

                if(!player.alive)
                {
                    continue;
                }
                
                bool allied = player.generalInfo.mTeam == team;

                if(!allied && !player.marked)
                {
                    continue;
                }

                Vector3 viewport = mCam.WorldToViewportPoint(player.transform.localPosition);
                
                // Negating a point that lies behind the camera flips its coordinates, so the arrow
                // appears on the other side.
                if(viewport.z < 0f)
                {
                    viewport = -viewport;
                }

                // A target above the top edge (y > 1) gets no arrow; only targets below, left or
                // right of the view do.
                if(viewport.y < 0f || viewport.x > 1f || viewport.x < 0f)
                {
                    // Clamped into 0.02 to 0.98 so the arrow stays just inside the border; for
                    // example, x -0.4 becomes 0.02.
                    viewport.x = Mathf.Max(0.02f, viewport.x);
                    viewport.x = Mathf.Min(0.98f, viewport.x);
                    viewport.y = Mathf.Max(0.02f, viewport.y);
                    viewport.y = Mathf.Min(0.98f, viewport.y);

                    viewport = (Vector3)FixedScreen.ViewportPointToFixedSpace(viewport);
                    
                    UISprite sprite = Grab();
                    sprite.enabled = true;
                    sprite.color = allied ? Color.green : Color.red;
                    sprite.transform.localPosition = viewport;

                    // Atan2(x, y) measures the angle from the up axis of fixed space, using the
                    // clamped position.
                    float angle = Mathf.Atan2(viewport.x, viewport.y);
                    sprite.transform.localEulerAngles = new Vector3(0f, 0f, -angle * Mathf.Rad2Deg);
                }
            }
        }
    }

    /// <summary>
    /// Returns the first disabled sprite. The caller enables it right away; otherwise the next Grab
    /// would return the same sprite.
    /// </summary>
    private UISprite Grab()
    {
        foreach(UISprite key in mPool)
        {
            if(!key.enabled)
            {
                return key;
            }
        }

        GameObject goTemp = (GameObject)Instantiate(arrowTemplate.gameObject);
        goTemp.transform.SetParent(transform, false);
        UISprite insertFromAnotherPool = goTemp.GetComponent<UISprite>();
        mPool.Add(insertFromAnotherPool);
        return insertFromAnotherPool;
    }
}
