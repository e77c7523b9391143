/*
 * Cycles a debug label through four states on each OnToggle call, switching off one kind of
 * component on tank models per state. ToggleObjects advances the counter, then on first use
 * gathers root objects whose names contain "UBRES", objects whose Animator is named with "Model",
 * and the scene Terrain. Toggle2 collects TrackIK, MeshCollider and enabled Renderer components
 * under those tanks while each list is empty, then disables the one category matching the state
 * and re-enables the others.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugToggle : MonoBehaviour
{
    private const int options = 3;                          // count of options

    int mToggle = 0;
    List<GameObject> mHideObj;
    List<GameObject> mTanks;
    GameObject mTerrain;
    public UILabel label;

    public void OnToggle()
    {
        ToggleObjects();
    }

    void ToggleObjects()
    {
        mToggle++;
        // With options = 3 the counter runs 1, 2, 3, 0, 1, ...; from 3, 4 % 4 = 0 returns to "All
        // On".
        mToggle = mToggle % (options + 1);

        if (mHideObj == null)
        {
            // find root level objects that are in resources(= static)
            mHideObj = new List<GameObject>();
            // FindObjectsOfTypeAll also returns inactive objects, so roots that are already hidden
            // are still collected.
            GameObject[] objs = Resources.FindObjectsOfTypeAll<GameObject>();
            for (int i = 0; i < objs.Length; i++)
            {
                if (objs[i].transform.parent == null && objs[i].name.Contains("UBRES"))
                {
                    mHideObj.Add(objs[i]);
                }
            }
        }

        if (mTanks == null)
        {
            mTanks = new List<GameObject>();
            // FindObjectsOfType sees only active objects, so tanks inactive at the first toggle
            // are never cached.
            Animator[] anims = GameObject.FindObjectsOfType<Animator>();
            for (int i = 0; i < anims.Length; i++)
            {
                if (anims[i].name.Contains("Model"))
                {
                    mTanks.Add(anims[i].gameObject);
                }
            }
        }

        if (mTerrain == null)
        {
            // Requires an active Terrain the first time; FindObjectOfType returns null when there
            // is none.
            mTerrain = GameObject.FindObjectOfType<Terrain>().gameObject;
        }

        Toggle2();
    }

    /// <summary>
    /// Reads mToggle as a bit mask: bit 1 hides the UBRES roots, bit 2 the terrain, bit 4 the
    /// tanks, e.g. mToggle 3 hides roots and terrain.
    /// </summary>
    void Toggle1()
    {
        if ((mToggle & 1) == 1)
        {
            foreach (GameObject g in mHideObj)
            {
                g.SetActive(false);
            }
        }
        else
        {
            foreach (GameObject g in mHideObj)
            {
                g.SetActive(true);
            }
        }

        if ((mToggle & 2) == 2)
        {
            mTerrain.SetActive(false);
        }
        else
        {
            mTerrain.SetActive(true);
        }

        if ((mToggle & 4) == 4)
        {
            foreach (GameObject g in mTanks)
            {
                g.SetActive(false);
            }
        }
        else
        {
            foreach (GameObject g in mTanks)
            {
                g.SetActive(true);
            }
        }
    }

    List<TrackIK> mScript0 = new List<TrackIK>();
    List<MeshCollider> mScript1 = new List<MeshCollider>();
    List<Renderer> mScript2 = new List<Renderer>();

    void Toggle2()
    {
        // Each list is filled only while empty, so a tank set with no TrackIK is searched again on
        // every toggle.
        if (mScript0.Count == 0)
        {
            List<TrackIK> temp = new List<TrackIK>();
            foreach (GameObject g in mTanks)
            {
                GameUtility.CollectComponents(g.transform, temp);
            }
            foreach (TrackIK item in temp)
            {
                mScript0.Add(item);
            }
        }
        if (mScript1.Count == 0)
        {
            List<MeshCollider> temp = new List<MeshCollider>();
            foreach (GameObject g in mTanks)
            {
                GameUtility.CollectComponents(g.transform, temp);
            }
            foreach (MeshCollider item in temp)
            {
                mScript1.Add(item);
            }
        }
        if (mScript2.Count == 0)
        {
            List<Renderer> temp = new List<Renderer>();
            foreach (GameObject g in mTanks)
            {
                GameUtility.CollectComponents(g.transform, temp);
            }
            foreach (Renderer item in temp)
            {
                // Only renderers enabled at collection time are recorded, so ones already off stay
                // off when the state returns to "All On".
                if (item.enabled)
                {
                    mScript2.Add(item);
                }
            }
        }

        // The else branches re-enable the other categories, so going from state 2 to 3 turns
        // colliders back on while switching renderers off.
        label.text = "All On";
        if (mToggle == 1)
        {
            label.text = "IK Off";
            foreach (TrackIK item in mScript0)
            {
                item.enabled = false;
            }
        }
        else
        {
            foreach (TrackIK item in mScript0)
            {
                item.enabled = true;
            }
        }

        if (mToggle == 2)
        {
            label.text = "Collider Off";
            foreach (MeshCollider item in mScript1)
            {
                item.enabled = false;
            }
        }
        else
        {
            foreach (MeshCollider item in mScript1)
            {
                item.enabled = true;
            }
        }

        if (mToggle == 3)
        {
            label.text = "Renderer Off";
            foreach (Renderer item in mScript2)
            {
                item.enabled = false;
            }
        }
        else
        {
            foreach (Renderer item in mScript2)
            {
                item.enabled = true;
            }
        }
    }
}
