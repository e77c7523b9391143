/*
 * Renders a tank model into a RenderTexture that a UITexture displays. Setup must run first: it
 * builds an inactive root far from the scene, holding a camera and a directional light that see
 * only layer 9. Refresh and RefreshByKind start a coroutine that loads the appearance and its
 * decal AO, then replaces the previous tank. Without a collider the coroutine renders once; with
 * one it leaves the root active, OnDrag sets a target yaw and Update springs the model toward it.
 * OnDestroy releases the texture and the root.
 */
using UnityEngine;
using System.Collections;

public class TankShowcasing : MonoBehaviour
{
    /// <summary>
    /// Layer 9 matches the cullingMask 512 (1 &lt;&lt; 9) used by the camera and the light.
    /// </summary>
    const int layer = 9;
    const int maxAlignment = 256;
    /// <summary>
    /// A static counter shared by all instances gives each root its own x offset and wraps after
    /// maxAlignment.
    /// </summary>
    static int mCurrentAlignment = 0;

    public float fov = 30f;
    public float defaultAngle = -150;
    public float cameraDistance = 13;
    public float pivotHeight = 0.5f;
    public float cameraPitch = 17f;
    public int textureSize = 512;
    public float yawStrength = 0.5f;
    public float spring = 10f;

    private UITexture mTextureUI;
    private RenderTexture mRenderTexture;
    private GameObject mRoot; // 카메라, 라이팅 패팅

    private GameObject mTankGO;

    private Camera mCamera;
    private float mTargetYaw;
    private float mYaw;
    private bool mCanBeDragged;
    private bool mSetupFinished;
    
    void OnDestroy()
    {
        // The camera is detached from the texture and disabled before the texture is released.
        if (mRenderTexture != null)
        {
            if (mCamera != null)
            {
                mCamera.targetTexture = null;
                mCamera.enabled = false;
            }
            
            mRenderTexture.Release();
        }

        if (mRoot)
        {
            Destroy(mRoot);
        }
    }

    void Update()
    {
        if( mTankGO != null )
        {
            // LerpAngle takes the short way around 360°. With spring 10 and a 0.016 s frame it
            // closes about 16% of the remaining angle.
            mYaw = Mathf.LerpAngle(mYaw, mTargetYaw, Time.deltaTime * spring);
            mTankGO.transform.localRotation = Quaternion.AngleAxis(mYaw, Vector3.up);
        }
    }

    void OnDrag( Vector2 delta )
    {
        // A positive horizontal drag lowers the yaw by yawStrength degrees per unit of drag.
        mTargetYaw -= delta.x * yawStrength;
    }

    void RenderOnce()
    {
        if( mCamera != null )
        {
            mCamera.Render();
        }
    }

    public void Setup()
    {
        mTextureUI = GetComponent<UITexture>();
        // A collider is needed to receive drag events. Its presence also chooses live rendering
        // (camera enabled) over single renders.
        mCanBeDragged = (GetComponent<Collider>() != null);

        // 텍스쳐 커스텀
        int width = (int)( (float)textureSize * (float)mTextureUI.width / mTextureUI.height );

        // 카메라에 붙는 텍스쳐
        mRenderTexture = new RenderTexture(width, textureSize, 16, RenderTextureFormat.Default);
        mRenderTexture.useMipMap = false;

        mRoot = new GameObject("_Showcasing");
        mRoot.layer = layer;
        // Each root sits far out along x, with a distinct offset, so showcases stay apart from the
        // scene and from each other.
        mRoot.transform.localPosition = Align();
        
        // 카메라 세팅
        GameObject camGO = new GameObject("_ShowcasingCamera", typeof(Camera));
        camGO.transform.SetParent(mRoot.transform, false);
        camGO.layer = layer;

        mCamera = camGO.GetComponent<Camera>();
        mCamera.cullingMask = 512 ;
        mCamera.clearFlags = CameraClearFlags.Color;
        mCamera.backgroundColor = new Color(0f, 0f, 0f, 0f);
        mCamera.fieldOfView = fov;
        mCamera.targetTexture = mRenderTexture;
        mCamera.useOcclusionCulling = false;
        // Without a collider the camera stays disabled and draws only on explicit Render calls.
        mCamera.enabled = mCanBeDragged;

        // 라이팅
        GameObject lightGO = new GameObject("_ShowcasingLight", typeof(Light));
        lightGO.layer = layer;
        lightGO.transform.SetParent(mRoot.transform, false);
        lightGO.transform.localEulerAngles = new Vector3(61f, -50f, -40f);
        Light light = lightGO.GetComponent<Light>();
        light.cullingMask = 512;
        light.type = LightType.Directional;
        light.intensity = 1.0f;

        mTextureUI.mainTexture = mRenderTexture;
        mYaw = mTargetYaw = defaultAngle;

        ResetCameraPose();

        mSetupFinished = true;

        // The root stays inactive until a tank is loaded.
        mRoot.SetActive(false);
    }

    public void MoveCamera(float offset, bool snap = true)
    {
        if (mCamera)
        {
            float dist = cameraDistance + offset;
            // 0.017453292 converts degrees to radians. The camera sits at distance dist from the
            // pivot, raised by the pitch. Distance 13 and pitch 17 give y ≈ 0.5 + 3.80 and z ≈
            // -12.43.
            Vector3 pos = new Vector3(0f, pivotHeight + dist * Mathf.Sin(cameraPitch * 0.017453292f), -dist * Mathf.Cos(cameraPitch * 0.017453292f));

            if (snap)
                mCamera.transform.localPosition = pos;
            else SpringPosition.Begin(mCamera.gameObject, pos, 8f);
        }
    }

    // 외부에서 호출하는 형태
    public void RefreshByKind(System.Int16 tankKind, System.Int16 exteriorKind = 0, bool resetYaw = false)
    {
        // Maps a tank and exterior kind to an appearance kind; if none is found it logs an error
        // and loads nothing.
        AppearanceTable.Data data = AppearanceTable.GetByTankKind(tankKind, exteriorKind);
        
        if (data == null)
        {
            Debug.LogError("Can not find 'AppearanceTable.Data' in table, tank kind " + tankKind);
            return;
        }

        Refresh(data.mKind, resetYaw);
    }

    public void Refresh(short appearanceKind, bool resetYaw = false)
    {
        if (mTankGO == null)
        {
            mCamera.Render();
        }

        Coroutines.Append(base.gameObject, RefreshProcess(appearanceKind, resetYaw), "Refresh", 0);
    }

    IEnumerable RefreshProcess(short appearanceKind, bool resetYaw)
    {
        // 외형 ID 가져옴
        yield return VehicleUtils.Instantiate(appearanceKind, false, false);

        // The instantiated object is read from the coroutine's output slot 0.
        var newAppearance = Coroutines.GetOutput<GameObject>(base.gameObject, 0);
        if (newAppearance != null)
        {
            yield return VehicleUtils.InstantiateDecalAO(appearanceKind, false, false);
            GameObject aoGO = Coroutines.GetOutput<GameObject>(base.gameObject, 0);

            if (mTankGO != null)
            {
                // The old tank is destroyed only after the new appearance has loaded, so a failed
                // load keeps the previous model.
                DestroyImmediate(mTankGO);
            }

            mTankGO = newAppearance;

            if( aoGO )
            {
                aoGO.SetActive( true );

                DecalAO decalAO = aoGO.GetComponent<DecalAO>();

                decalAO.Build();
                // The AO is built once, then its per-frame updating is switched off, and it is
                // parented to the tank so it rotates with it.
                decalAO.shouldUpdate = false;

                decalAO.transform.SetParent( mTankGO.transform, false );
            }

            mTankGO.SetActive(true);
            // The whole hierarchy is set to the layer so the camera and light masks include it.
            GameUtility.RecursiveSetLayer(mTankGO.transform, layer);
            mTankGO.transform.SetParent(mRoot.transform, false);

            if (resetYaw)
            {
                mYaw = defaultAngle;
            }

            // The current yaw is kept unless resetYaw is set, so switching tanks keeps the viewing
            // angle.
            mTankGO.transform.localRotation = Quaternion.AngleAxis(mYaw, Vector3.up);
            
            Destroy(mTankGO.GetComponent<HullRumble>());

            // The target is set equal to the current yaw so Update does not spin the new model.
            mTargetYaw = mYaw;

            if (!mCanBeDragged && mCamera)
            {
                // Fog is switched off just for this single render and then restored. The root is
                // shown only during the render.
                bool fog = RenderSettings.fog;
                RenderSettings.fog = false;
                mRoot.SetActive(true);
                mCamera.Render();
                mRoot.SetActive(false);
                RenderSettings.fog = fog;
            }
            else
            {
                mRoot.SetActive(true);
            }
        }
    }

    void ResetCameraPose()
    {
        mCamera.transform.localPosition = new Vector3(0f, pivotHeight + cameraDistance * Mathf.Sin(cameraPitch * 0.017453292f), -cameraDistance * Mathf.Cos(cameraPitch * 0.017453292f));
        mCamera.transform.localRotation = Quaternion.AngleAxis(cameraPitch, Vector3.right);
    }

    private Vector3 Align()
    {
        // Instance n gets x = 6000 + 20n: the first at 6000, the 256th at 11100, and then the
        // counter wraps to 0.
        Vector3 vec = new Vector3(6000f + mCurrentAlignment * 20f, 0f, 0f);
        mCurrentAlignment++;

        if (mCurrentAlignment >= maxAlignment)
        {
            mCurrentAlignment = 0;
        }

        return vec;
    }

    /// <summary>
    /// Pause and Resume only toggle the root, so Resume before any tank is loaded shows an empty
    /// scene.
    /// </summary>
    public void Pause()
    {
        mRoot.SetActive( false );
    }

    public void Resume()
    {
        mRoot.SetActive( true );
    }

    public bool IsAlreadySetUp()
    {
        return mSetupFinished;
    }

    public void ResetTexture()
    {
        mTextureUI.mainTexture = mRenderTexture;
    }
}
