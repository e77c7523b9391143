/*
 * A panel of toggles that switch parts of the running game on and off. Each handler flips its flag
 * or cycle counter, recolours its sprite, and then changes live scene objects, components or
 * engine settings. A static instance lets Show either reopen the existing panel or spawn one from
 * Resources. Start records the fixed time step so that the physics toggle and OnDestroy can
 * restore it.
 */
using UnityEngine;
using System.Collections.Generic;

public class OptimizationPanel : UISystem
{
    /// <summary>
    /// Set in Start and cleared in OnDestroy; Show uses it to choose between reopening the panel
    /// and instantiating a new one.
    /// </summary>
    private static OptimizationPanel mInstance;

    public UISprite terrainToggle;
    public UISprite tankToggle;
    public UISprite textureToggle;
    public UISprite physicsToggle;
    public UISprite logicToggle;
    public UISprite renderingToggle;
    public UISprite playerToggle;
    public UISprite uiToggle;
    public UISprite resolutionToggle;
    public UISprite audioToggle;

    public List<GameObject> sceneLogic;
    /// <summary>
    /// OnUIToggle indexes this list directly: entries 0, 1 and 2 are switched as handle, minimap
    /// and tag, so it needs at least three items.
    /// </summary>
    public List<GameObject> sceneUI;

    public AimingController aimingController;

    public UILabel tankPartLabel;
    public UILabel uiLabel;
    public UILabel cullLabel;

    private bool mTerrainOn = true;
    private bool mTankOn = true;
    private bool mPhysicsOn = true;
    private bool mTextureOn = true;
    private bool mLogicOn = true;
    private bool mRenderingOn = true;
    private bool mPlayerOn = true;
    private bool mUIOn = true;
    private bool mResolutionOn = true;
    private bool mAudioOn = true;

    /// <summary>
    /// Cycle counters running from 0 to 4 for OnTankToggle and OnUIToggle.
    /// </summary>
    private int mTankFlag;
    private int mUIFlag;

    void Start()
    {   
        mInstance = this;

        // The panel starts hidden; TransitionIn is what reactivates it.
        gameObject.SetActive(false);
        
        SetToggleColor(terrainToggle, mTerrainOn);
        SetToggleColor(tankToggle, mTankOn);
        SetToggleColor(physicsToggle, mPhysicsOn);
        SetToggleColor(textureToggle, mTextureOn);
        SetToggleColor(logicToggle, mLogicOn);
        SetToggleColor(renderingToggle, mRenderingOn);
        SetToggleColor(playerToggle, mPlayerOn);
        SetToggleColor(uiToggle, mUIOn);
        SetToggleColor(resolutionToggle, mResolutionOn);
        SetToggleColor(audioToggle, mAudioOn);
        
        // Captured before any toggle runs, so the physics toggle and OnDestroy can put back the
        // original step.
        mCachedFixedStep = Time.fixedDeltaTime;
    }
    
    void OnDestroy()
    {
        mInstance = null;
        // Restores the step so that disabled physics does not outlive the panel.
        Time.fixedDeltaTime = mCachedFixedStep;
    }

    void Update()
    {       
        if (cullLabel != null)
        {
            // Refreshed every frame while the panel is active, using the counters kept by
            // DistanceCull.
            cullLabel.text = "Culled: " + DistanceCull.count + "/" + DistanceCull.total;
        }       
    }

    protected override void TransitionIn()
    {
        gameObject.SetActive(true);
    }

    protected override void TransitionOut()
    {
        gameObject.SetActive(false);     
    }

    public void OnButtonBack()
    {
        Remove();
    }
    
    public void OnTerrainToggle()
    {
        mTerrainOn = !mTerrainOn;
        SetToggleColor(terrainToggle, mTerrainOn);

        // The terrain is looked up once and cached, so the same terrain object is the one turned
        // back on later.
        if(mTerrainCache == null)
        {
            mTerrainCache = Terrain.activeTerrain;
        }

        if (mTerrainCache != null)
        {
            mTerrainCache.gameObject.SetActive(mTerrainOn);
        }
    }

    public void OnTankToggle()
    {       
        // Cycles 0 to 4: 1 hides the hull, 2 the turret, 3 the wheels and tracks, 4 all three, and
        // 0 shows everything again.
        mTankFlag++;

        if (mTankFlag == 5) mTankFlag = 0;

        bool hullOff = mTankFlag == 1 || mTankFlag == 4;
        bool turretOff = mTankFlag == 2 || mTankFlag == 4;
        bool wheelOff = mTankFlag == 3 || mTankFlag == 4;

        // The label lists the hidden parts with strikethrough codes and is empty at state 0.
        string str = string.Empty;
        if (hullOff) str += "[s]Hull[-]";
        if (turretOff) str += " [s]Turret[-]";
        if (wheelOff) str += " [s]Wheel[-]";    

        tankPartLabel.text = str;
        
        // Applied to every player in Player.map; each model needs a TankAnimation component.
        foreach(Player player in Player.map.Values)
        {
            player.tank.hull.gameObject.SetActive(!hullOff);
            player.tank.turret.gameObject.SetActive(!turretOff);

            TankAnimation ta = player.model.GetComponent<TankAnimation>();
            
            foreach (Transform w in ta.leftWheels) w.gameObject.SetActive(!wheelOff);
            foreach (Transform w in ta.rightWheels) w.gameObject.SetActive(!wheelOff);

            ta.leftTrack.gameObject.SetActive(!wheelOff);
            ta.rightTrack.gameObject.SetActive(!wheelOff);
        }               
    }

    public void OnPhysicsToggle()
    {
        mPhysicsOn = !mPhysicsOn;
        SetToggleColor(physicsToggle, mPhysicsOn);

        if (mPhysicsOn)
        {
            Time.fixedDeltaTime = mCachedFixedStep;
        }
        else
        {
            // A fixed step of 1e8 seconds means fixed updates practically never run, which freezes
            // physics until the cached step is restored.
            Time.fixedDeltaTime = 100000000.0f;
        }
    }

    public void OnTextureToggle()
    {
        mTextureOn = false;
        SetToggleColor(textureToggle, mTextureOn);

        // Scans every mesh renderer in the scene on each call. Matching renderers get copies of
        // their materials with the main texture removed.
        MeshRenderer[] meshRends = FindObjectsOfType<MeshRenderer>();

        // Keyed by a renderer's first shared material, so renderers sharing it reuse the same
        // stripped copies. A cache hit replaces the whole material array.
        Dictionary<Material, Material[]> matCache = new Dictionary<Material, Material[]>();

        foreach (MeshRenderer mr in meshRends)
        {
            Material[] mats = mr.sharedMaterials;
            Material[] newMats = null;

            if (matCache.TryGetValue(mats[0], out newMats))
            {
                mr.sharedMaterials = newMats;
                continue;
            }
            else
            {
                bool valid = false;
                newMats = new Material[mats.Length];

                for (int idx = 0; idx < newMats.Length; ++idx)
                {
                    // Copies are made so that the shared material assets keep their textures.
                    newMats[idx] = new Material(mr.sharedMaterials[idx]);

                    // Only materials whose name contains UBRES lose their texture. If none do, the
                    // copies are dropped, the renderer is left as is, and nothing is cached for
                    // it.
                    if (mr.sharedMaterials[idx].name.Contains("UBRES"))
                    {
                        valid = true;
                        newMats[idx].mainTexture = null;
                    }
                }

                if (valid)
                {
                    matCache.Add(mats[0], newMats);
                    mr.sharedMaterials = newMats;
                }
            }
        }
    }

    public void OnResolutionToggle()
    {
        mResolutionOn = !mResolutionOn;
        SetToggleColor(resolutionToggle, mResolutionOn);

        // When off, ScreenScaler renders at a quarter scale.
        ScreenScaler.Set(mResolutionOn ? 1f : 0.25f);
    }

    public void OnLogicToggle()
    {
        mLogicOn = !mLogicOn;
        SetToggleColor(logicToggle, mLogicOn);
        
        aimingController.enabled = mLogicOn;        
        // Also sets Processing on Servers.Forward and activates or deactivates each object listed
        // in sceneLogic.
        Servers.Forward.Processing = mLogicOn;
        
        foreach (GameObject g in sceneLogic)
        {
            g.SetActive(mLogicOn);
        }
    }

    public void OnRenderingToggle()
    {
        mRenderingOn = !mRenderingOn;
        SetToggleColor(renderingToggle, mRenderingOn);
        
        // The renderer list is gathered on the first call only. Renderers created later are not
        // affected, and deactivated ones stay in the cache so they can be re-enabled.
        if(mRendererCache == null)
        {
            mRendererCache = FindObjectsOfType<Renderer>();
        }

        foreach (Renderer renderer in mRendererCache)
        {
            // Only renderers whose object name contains UBRES are switched, by toggling their
            // whole GameObject.
            if (renderer.name.Contains("UBRES"))
            {
                renderer.gameObject.SetActive(mRenderingOn);
            }
        }                       
    }

    public void OnPlayerToggle()
    {
        mPlayerOn = !mPlayerOn;
        SetToggleColor(playerToggle, mPlayerOn);

        foreach (Player player in Player.map.Values)
        {
            Tank tank = player.GetComponent<Tank>();
            TankAnimation ta = player.model.GetComponent<TankAnimation>();
            HullRumble hr = player.model.GetComponent<HullRumble>();
            Animator ar = player.model.GetComponent<Animator>();
            // Each player's model must have a HullRumble, an Animator and a child named DecalAO;
            // only TankAnimation is checked before use.
            DecalAO decal = player.model.transform.Find("DecalAO").GetComponent<DecalAO>();	

            tank.enabled = mPlayerOn;

            if (ta) ta.enabled = mPlayerOn;

            hr.enabled = mPlayerOn;
            ar.enabled = mPlayerOn;
            decal.enabled = mPlayerOn;
        }
    }    

    public void OnUIToggle()
    {
        mUIFlag++;

        // Same 0 to 4 cycle as the tank toggle: 1 hides the handle, 2 the minimap, 3 the tags, and
        // 4 all three.
        if (mUIFlag == 5) mUIFlag = 0;

        bool handleOff = mUIFlag == 1 || mUIFlag == 4;
        bool minimapOff = mUIFlag == 2 || mUIFlag == 4;
        bool tagOff = mUIFlag == 3 || mUIFlag == 4;

        string str = string.Empty;
        if (handleOff) str += "[s]Handle[-]";
        if (minimapOff) str += " [s]Minimap[-]";
        if (tagOff) str += " [s]Tag[-]";
        
        uiLabel.text = str;

        sceneUI[0].SetActive(!handleOff);
        sceneUI[1].SetActive(!minimapOff);
        sceneUI[2].SetActive(!tagOff);
    }   

    public void OnAudioToggle()
    {
        mAudioOn = !mAudioOn;
        SetToggleColor(audioToggle, mAudioOn);

        foreach (Player player in Player.map.Values)
        {
			// Toggles the whole player objects, not just their audio sources.
			player.gameObject.SetActive(mAudioOn);
        }
    }
	
	private void SetToggleColor(UISprite toggle, bool on)
	{
		toggle.color = on ? Color.green : Color.red;
	}

    /// <summary>
    /// Reopens the live panel if one exists. Otherwise it spawns a new one from the
    /// Templates/Game/OptimizationPanel resource, whose Start registers it as the instance.
    /// </summary>
    public static void Show()
    {
        if(mInstance != null)
        {
            mInstance.TransitionIn();
        }
        else
        {        
            Instantiate(Resources.Load("Templates/Game/OptimizationPanel"));
        }
    }


    #region Cached components

    AudioSource[] mAudioSrcCache;
    Terrain mTerrainCache;
    Material mSkyboxMat;

    MeshCollider[] mColliderCache;
    Renderer[] mRendererCache;

    #endregion
    #region Cached values
        
    float mCachedFixedStep;

    #endregion
}
