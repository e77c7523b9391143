/*
 * Two debug terrain controls: TerrainControl, while mPressed is set, raises the active terrain's
 * heightmap pixel error by 50 per second, wrapping to 0 past 200, shows the value each frame, and
 * on click flips the active state of every Terrain, inactive ones included. TerrainToggle
 * alternates the basemap distance of a lazily found terrain between 24 and 0.
 */
using UnityEngine;

public class TerrainControl : MonoBehaviour
{
    public UILabel output;
    float mPixelError = 0.0f;
    bool mPressed = false;

    void Update()
    {
        if (mPressed)
        {
            mPixelError += 50.0f * Time.deltaTime;
            if (mPixelError > 200.0f)
            {
                mPixelError = 0.0f;
            }
            if (Terrain.activeTerrain)
            {
                Terrain.activeTerrain.heightmapPixelError = mPixelError;
            }
        }
        output.text = mPixelError.ToString("0.0");
    }

    void OnPress(bool state)
    {
    }

    void OnClick()
    {
        Terrain[] terrains = Resources.FindObjectsOfTypeAll<Terrain>();
        foreach (Terrain terr in terrains)
        {
            terr.gameObject.SetActive(!terr.gameObject.activeSelf);
        }
    }
}

public class TerrainToggle : MonoBehaviour
{
    Terrain mTerrain;
    bool mToggle;

    Terrain terrain
    {
        get
        {
            if (mTerrain == null)
            {
                mTerrain = FindObjectOfType<Terrain>();
            }
            return mTerrain;
        }
    }

    public void OnToggle()
    {
        mToggle = !mToggle;

        if (terrain)
        {
            terrain.basemapDistance = mToggle ? 24.0f : 0.0f;
        }
    }
}
