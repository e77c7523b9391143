/*
 * Runs a pooled particle simulation as an NGUI widget and draws each particle as a sprite quad.
 * The simulation only runs in play mode. OnUpdate sizes the pool, advances the system's play and
 * stop timers and emits particles at a fixed rate into dead slots through ResetParticle. It then
 * moves each live particle, either by forces, magnets and damping or by pulling it toward a point,
 * and can sort the pool by depth. OnFill turns every slot into four vertices with the atlas
 * sprite's UVs. The public control methods only set flags and values that the next OnUpdate reads.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu( "NGUI/UI/UI Particles" )]
public class UIParticles : UIWidget {

    public enum EmissionShape {
        Cone,
        Sphere,
        Circle,
        Box
    }

    /// <summary>
    /// State for one pool slot, reused across lives. mAlive decides whether the slot is drawn and
    /// whether emission may take it. mOrigSize and mOrigAlpha are the spawn values that the
    /// lifetime curve scales. mCushion is this particle's offset from the pull target.
    /// </summary>
    class Particle {
        public Vector3 mPosition;
        public Vector3 mScale;
        public Quaternion mRotation;
        public Vector3 mVelocity;
        public Color32 mColor;
        public float mOrigSize;
        public byte mOrigAlpha;
        public float mAge;
        public float mLifetime;
        public bool mAlive;
        public Vector3 mCushion;
        public float mMass;
        public float mInvMass;

        public FakeLensFlare mLF;
    }

	#region Normal Distribution Define
	
	/// <summary>
	/// Max order of normal distribution.
	/// </summary>
    private const int normalDistributionOrder = 5; 

    #endregion





    /// <summary>
    /// Pool size; OnUpdate rebuilds the array whenever its length differs from this.
    /// </summary>
    [HideInInspector] [SerializeField] int mMaxParticles;
    /// <summary>
    /// Seconds of emission when not looping, counted in mSystemAge.
    /// </summary>
    [HideInInspector] [SerializeField] float mDuration;
    [HideInInspector] [SerializeField] bool mLooping;
    /// <summary>
    /// Copied into mFreezed by Reset.
    /// </summary>
    [HideInInspector] [SerializeField] bool mDefaultFreezed;
    [HideInInspector] [SerializeField] bool mComputeNormals;
    [HideInInspector] [SerializeField] bool mDepthSorting;

    [HideInInspector] [SerializeField] float mLifetimeMin;
    [HideInInspector] [SerializeField] float mLifetimeMax;
    [HideInInspector] [SerializeField] float mTiltMin;
    [HideInInspector] [SerializeField] float mTiltMax;
    /// <summary>
    /// Percent chance (0 to 100) that a spawned particle's mass is multiplied by
    /// mMassAbnormalValue.
    /// </summary>
    [HideInInspector] [SerializeField] float mMassAbnormalAmount;
    [HideInInspector] [SerializeField] float mMassAbnormalValue;
    [HideInInspector] [SerializeField] bool mLocalSpace = true;
    [HideInInspector] [SerializeField] float mSpeedMin;
    [HideInInspector] [SerializeField] float mSpeedMax;
    /// <summary>
    /// Percent chance that spawn speed is multiplied by mSpeedAbnormalValue.
    /// </summary>
    [HideInInspector] [SerializeField] float mSpeedAbnormalAmount;
    [HideInInspector] [SerializeField] float mSpeedAbnormalValue;
    [HideInInspector] [SerializeField] float mForceX;
    [HideInInspector] [SerializeField] float mForceY;
    [HideInInspector] [SerializeField] float mForceZ;
    /// <summary>
    /// When set, the force components are measured along the particle's own velocity frame instead
    /// of fixed axes.
    /// </summary>
    [HideInInspector] [SerializeField] bool mForceInTangentSpace;
    [HideInInspector] [SerializeField] float mDampenX;
    [HideInInspector] [SerializeField] float mDampenY;
    [HideInInspector] [SerializeField] float mDampenZ;

    /// <summary>
    /// Particles per second. The fraction left over each frame carries over in mEmitting.
    /// </summary>
    [HideInInspector] [SerializeField] float mRate;

    [HideInInspector] [SerializeField] UIParticles.EmissionShape mEmissionShape;
    [HideInInspector] [SerializeField] float mEmissionAngle;
    [HideInInspector] [SerializeField] float mEmissionRadius;
    [HideInInspector] [SerializeField] float mEmissionDimensionX;
    [HideInInspector] [SerializeField] float mEmissionDimensionY;
    [HideInInspector] [SerializeField] float mEmissionDimensionZ;
    /// <summary>
    /// Hue, saturation, value and alpha ranges for spawn colours, taken from these by StoreColor.
    /// </summary>
    [HideInInspector] [SerializeField] Color mColorMin = Color.white;
    [HideInInspector] [SerializeField] Color mColorMax = Color.white;
    [HideInInspector] [SerializeField] float mSizeMin = 10;
    [HideInInspector] [SerializeField] float mSizeMax = 10;
    [HideInInspector] [SerializeField] bool mRandomRotation = true;
    [HideInInspector] [SerializeField] float mMassMin = 1;
    [HideInInspector] [SerializeField] float mMassMax = 1;
    /// <summary>
    /// Evaluated at normalized age, and scales both size and alpha.
    /// </summary>
    [HideInInspector] [SerializeField] AnimationCurve mSizeCurve = AnimationCurve.Linear( 0, 1, 1, 1 );
    [HideInInspector] [SerializeField] string mSpriteName = string.Empty;
    [HideInInspector] [SerializeField] UIAtlas mAtlas;

    [NonSerialized]
    protected UISpriteData mSprite;

    [NonSerialized]
    bool mSpriteSet = false;

    /// <summary>
    /// Stays null until the first play-mode OnUpdate builds the pool.
    /// </summary>
    Particle[] mParticles = null;
    float mSystemAge;
    /// <summary>
    /// Starts at mLifetimeMax when emission stops, so particles already alive can finish before the
    /// system hides.
    /// </summary>
    float mSystemStopTimer;
    /// <summary>
    /// Fraction of a particle owed from earlier frames, always below 1 after emission.
    /// </summary>
    float mEmitting;
    /// <summary>
    /// Last colours converted to HSV, kept so OnUpdate can spot changes made in the inspector.
    /// </summary>
    Color mCurColorMin;
    Color mCurColorMax;
    Vector4 mHSVColorMin;
    Vector4 mHSVColorMax;
    bool mPlaying = true;
    bool mVisible = true;
    bool mFreezed;
    bool mLeashed;
    bool mEmissionPaused;
    bool mPulling;
    Vector3 mPullPosition = Vector3.zero;
    bool mPullingColor;
    Color mPullColor = Color.white;
    /// <summary>
    /// Grows by 200 per second up to 100 while leashed, and scales the braking on each particle.
    /// </summary>
    float mLeash;
    float mPullStrength;
    /// <summary>
    /// Passed to UIParticleMagnet.GetForce to choose which magnets act on this system.
    /// </summary>
    int mLayer;

    public string spriteName {
        get {
            return mSpriteName;
        }
        set {
            // Clearing or changing the name drops the cached sprite, so OnFill looks it up again
            // by name.
            if ( string.IsNullOrEmpty( value ) ) {
                if ( string.IsNullOrEmpty( mSpriteName ) ) return;
                mSpriteName = string.Empty;
                mSprite = null;
                mChanged = true;
                mSpriteSet = false;
            }
            else if ( mSpriteName != value ) {
                mSpriteName = value;
                mSprite = null;
                mChanged = true;
                mSpriteSet = false;
            }
        }
    }

    public UIAtlas atlas {
        get { return mAtlas; }
        set {
            if ( mAtlas != value ) {
                RemoveFromPanel();

                mAtlas = value;
                mSpriteSet = false;
                mSprite = null;

                // Automatically choose the first sprite
                if ( string.IsNullOrEmpty( mSpriteName ) && mAtlas != null && mAtlas.spriteList.Count > 0 ) {
                    SetAtlasSprite( mAtlas.spriteList[0] );
                    mSpriteName = mSprite.name;
                }

                if ( !string.IsNullOrEmpty( mSpriteName ) ) {
                    // Blanking the name first makes the setter see a change and reset the sprite
                    // cache.
                    string sprite = mSpriteName;
                    mSpriteName = "";
                    spriteName = sprite;
                    MarkAsChanged();
                }
            }
        }
    }

    public override Material material {
        get {
            return mAtlas != null ? mAtlas.spriteMaterial : null;
        }
    }

    /// <summary>
    /// With mLocalSpace the widget transform carries the particles; otherwise ResetParticle bakes
    /// the widget's position and rotation into each spawn.
    /// </summary>
    protected override bool useTransform {
        get { return mLocalSpace; }
    }

    public int layer {
        get {
            return mLayer;
        }
        set {
            mLayer = value;
        }
    }

    public bool freezed {
        get {
            return mFreezed;
        }
    }

    protected override void OnInit() {
        // Reset clears flags and particles and StoreColor fills the HSV ranges before Play allows
        // any emission.
        Reset();
        StoreColor();
        base.OnInit();
        Play();
    }

    protected override void OnUpdate() {
        base.OnUpdate();

        // Nothing simulates in edit mode, so the pool stays untouched there.
        if ( !Application.isPlaying ) {
            return;
        }

        // Keeps existing particle objects up to the new size and creates the rest, e.g. going from
        // 50 to 80 copies 50 and adds 30, while going from 80 to 50 keeps the first 50.
        if ( mParticles == null || mParticles.Length != mMaxParticles ) {
            Particle[] temp = mParticles;

            mParticles = new Particle[mMaxParticles];
            int start = 0;
            if ( temp != null ) {
                for ( ; start < Mathf.Min( mMaxParticles, temp.Length ); ++start ) {
                    mParticles[start] = temp[start];
                }
            }
            for ( ; start < mMaxParticles; ++start ) {
                mParticles[start] = new Particle();
            }
        }

        if ( !mVisible ) {
            return;
        }

        if ( mFreezed ) {
            return;
        }

        float dt = Time.deltaTime;

        // Leash strength ramps up over about half a second.
        if ( mLeashed ) {
            mLeash = Mathf.Min( mLeash + dt * 200, 100 );
        }

        // Update playing system
        if ( !mLooping && mPlaying && !mLeashed ) {
            mSystemAge += dt;
            if ( mSystemAge > mDuration ) {
                mPlaying = false;
                mSystemStopTimer = mLifetimeMax;
            }
        }

        // Update stoping system stop-timer
        if ( !mPlaying ) {
            // When the stop timer runs out the system becomes invisible, and both OnUpdate and
            // OnFill then return early until Play.
            mSystemStopTimer -= dt;
            if ( mSystemStopTimer < 0 ) {
                mVisible = false;
            }
        }

        // Update Html-color if modified
        if ( mCurColorMin != mColorMin || mCurColorMax != mColorMax ) {
            StoreColor();
        }

        // Emit new particles by rate
        if ( mPlaying && !mEmissionPaused ) {
            // Rate 30 at dt 0.016 adds 0.48 a frame, so the sums run 0.48, 0.96, 1.44; the third
            // frame emits one particle and keeps 0.44. Each emission takes the first dead slot,
            // and emissions find no slot while the pool is full.
            mEmitting += mRate * dt;
            int c = (int)mEmitting;
            mEmitting -= c;
            for ( int i = 0; i < c; ++i ) {
                Particle p = null;
                for ( int j = 0; j < mParticles.Length && p == null; ++j ) {
                    if ( !mParticles[j].mAlive ) {
                        p = mParticles[j];
                    }
                }
                if ( p != null ) {
                    ResetParticle( p );
                }
            }
        }

        foreach ( var p in mParticles ) {
            if ( !p.mAlive ) continue;

            if ( mPulling ) {
                // A factor of 1 or more snaps the particle onto its target. Age does not advance
                // while pulling, so pulled particles do not expire.
                float lerpFactor = Mathf.Clamp01( dt * mPullStrength );
                p.mPosition = Vector3.Lerp( p.mPosition, mPullPosition + p.mCushion, lerpFactor );
                if ( mPullingColor ) {
                    p.mColor = Color.Lerp( p.mColor, mPullColor, lerpFactor );
                }
            }
            else {
                Vector3 acceleration = Vector3.zero;

                if ( mLeashed ) {
                    // Braking opposes velocity. The cap at 1/dt keeps dt times acceleration from
                    // more than cancelling the velocity in one step. Age also stops while leashed.
                    float lFactor = Mathf.Min( mLeash * p.mMass, 1 / dt );
                    acceleration = -p.mVelocity * lFactor;
                }
                else {

                    p.mAge += dt;
                    // Normalized age from 0 to 1 that drives the size and alpha curve.
                    float rt = Mathf.Clamp01( p.mAge / p.mLifetime );


                    // Caculate the acceleration with mass and force and forceSpace
                    if ( mForceInTangentSpace ) {
                        // Builds a frame around the velocity. Up is used as the helper axis when
                        // the direction is nearly parallel to z, where a cross product with
                        // forward would nearly vanish. X pushes sideways, Y pushes perpendicular
                        // to both and Z pushes along the motion.
                        var dir = p.mVelocity.normalized;
                        var cross = Mathf.Abs( dir.z ) > 0.98f ? Vector3.up : Vector3.forward;
                        var localSide = Vector3.Cross( cross, dir ).normalized;
                        acceleration = mForceX * localSide + mForceY * Vector3.Cross( localSide, dir ) + mForceZ * dir;
                    }
                    else {
                        acceleration.x = mForceX;
                        acceleration.y = mForceY;
                        acceleration.z = mForceZ;
                    }

                    // Heavier particles get less acceleration from the configured force.
                    acceleration *= p.mInvMass;

                    // Softens mass for magnets: mass 1 gives 1.0, and mass 0.5 (invMass 2) gives
                    // 1.2.
                    acceleration += UIParticleMagnet.GetForce( mLayer, p.mInvMass * 0.2f + 0.8f, p.mPosition );

                    // Caculate Viscosity of space
                    var forceLimit = 1 / dt;
                    // Per-axis damping against velocity; Min caps the subtracted term at 1/dt.
                    acceleration.x -= Mathf.Min( mDampenX * p.mVelocity.x, forceLimit );
                    acceleration.y -= Mathf.Min( mDampenY * p.mVelocity.y, forceLimit );
                    acceleration.z -= Mathf.Min( mDampenZ * p.mVelocity.z, forceLimit );



                    // Update Size with lifetime
                    p.mScale = Vector3.one * p.mOrigSize * mSizeCurve.Evaluate( rt );

                    // Update alpha with lifetime
                    p.mColor.a = (byte)( p.mOrigAlpha * mSizeCurve.Evaluate( rt ) );
                }


                // Update position and velocity
                Vector3 pos = p.mPosition;
                // Position uses the velocity from before this step plus half acceleration times
                // dt², and only then is the velocity advanced.
                Vector3 velocity = dt * p.mVelocity + 0.5f * dt * dt * acceleration;
                pos += velocity;
                p.mVelocity += dt * acceleration;
                p.mPosition = pos;
            }

            // An expired particle frees its slot and destroys any lens flare object attached to
            // it.
            if ( p.mAge > p.mLifetime ) {
                if (p.mLF) {
                    DestroyImmediate( p.mLF.gameObject );
                    p.mLF = null;
                }
                p.mAlive = false;
            }
        }

        // Sorting particles, Z value among the farest to the closest
        if ( mDepthSorting ) {
            // Compares only pairs in which both particles are alive and moves the lower z to the
            // lower index. OnFill writes quads in array order.
            for ( int i = 0; i < mMaxParticles; ++i ) {
                for ( int j = 0; j < i; ++j ) {
                    bool b = false;
                    if ( mParticles[i].mAlive && mParticles[j].mAlive ) {
                        b = mParticles[i].mPosition.z < mParticles[j].mPosition.z;
                    }
                    if ( b ) {
                        Particle tmp = mParticles[i];
                        mParticles[i] = mParticles[j];
                        mParticles[j] = tmp;
                    }
                }
            }
        }

        // Clears the cached sprite once so OnFill fetches it by name.
        if ( !mSpriteSet ) {
            mSpriteSet = true;
            mSprite = null;
        }

        // Forces NGUI to rebuild the geometry on every simulated frame.
        mChanged = true;
    }

    void StoreColor() {
        // The HSV ranges keep alpha in w and feed Random.ColorHSV in ResetParticle.
        Color.RGBToHSV( mColorMin, out mHSVColorMin.x, out mHSVColorMin.y, out mHSVColorMin.z );
        mHSVColorMin.w = mColorMin.a;
        mCurColorMin = mColorMin;

        Color.RGBToHSV( mColorMax, out mHSVColorMax.x, out mHSVColorMax.y, out mHSVColorMax.z );
        mHSVColorMax.w = mColorMax.a;
        mCurColorMax = mColorMax;
    }

    public override void OnFill( BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, BetterList<Vector3> normals ) {
        if ( !Application.isPlaying ) {
            return;
        }

        if ( !mVisible ) {
            return;
        }

        Texture tex = mainTexture;

        if ( tex == null ) {
            return;
        }

        // Looked up lazily because the setters only clear the cache.
        if ( mSprite == null )
            mSprite = atlas.GetSprite( spriteName );

        if ( mSprite == null ) return;

        Rect outer = new Rect( mSprite.x, mSprite.y, mSprite.width, mSprite.height );
        // Converts the sprite's pixel rectangle to normalized texture coordinates.
        outer = NGUIMath.ConvertToTexCoords( outer, tex.width, tex.height );

        Vector2 uv0 = new Vector2( outer.xMin, outer.yMin );
        Vector2 uv1 = new Vector2( outer.xMin, outer.yMax );
        Vector2 uv2 = new Vector2( outer.xMax, outer.yMax );
        Vector2 uv3 = new Vector2( outer.xMax, outer.yMin );

        // Every slot writes four vertices, dead ones as zero-size quads, so the vertex count stays
        // four per slot and slot i owns the i*4 block.
        for ( int i = 0; i < mParticles.Length; ++i ) {

            Particle p = mParticles[i];
            var modifyMatrix = Matrix4x4.identity;

            if ( p.mAlive ) {
                // The unit quad spans -0.5 to 0.5, so its drawn size equals mScale.
                modifyMatrix = Matrix4x4.TRS( p.mPosition, p.mRotation, p.mScale );

                verts.Add( modifyMatrix.MultiplyPoint3x4( new Vector3( -0.5f, -0.5f, 0 ) ) );
                verts.Add( modifyMatrix.MultiplyPoint3x4( new Vector3( -0.5f, 0.5f, 0 ) ) );
                verts.Add( modifyMatrix.MultiplyPoint3x4( new Vector3( 0.5f, 0.5f, 0 ) ) );
                verts.Add( modifyMatrix.MultiplyPoint3x4( new Vector3( 0.5f, -0.5f, 0 ) ) );
            }
            else {
                verts.Add( Vector3.zero );
                verts.Add( Vector3.zero );
                verts.Add( Vector3.zero );
                verts.Add( Vector3.zero );
            }

            uvs.Add( uv0 );
            uvs.Add( uv1 );
            uvs.Add( uv2 );
            uvs.Add( uv3 );

            cols.Add( p.mColor );
            cols.Add( p.mColor );
            cols.Add( p.mColor );
            cols.Add( p.mColor );

            if ( mComputeNormals ) {
                // The quad's facing, rotated by the panel and the particle, with one normal shared
                // by all four corners.
                Vector3 n = panel.cachedTransform.localRotation * p.mRotation * Vector3.back;
                normals.Add( n );
                normals.Add( n );
                normals.Add( n );
                normals.Add( n );
            }

            // The flare reads normals[i * 4], so it is only updated when normals are computed.
            if (p.mLF && mComputeNormals) {
                p.mLF.UpdateHost( modifyMatrix.MultiplyPoint3x4( Vector3.zero ), p.mRotation * Vector3.up, p.mScale.y, normals[i * 4] );
            }
        }
    }

    void ResetParticle( Particle p ) {
        // Caculate particles's emitting position and velocity
        switch ( mEmissionShape ) {
            case EmissionShape.Cone:
            case EmissionShape.Sphere: {
                float theta = 0;
                float alpha = 0;
                if ( mEmissionShape == EmissionShape.Cone ) {
                    // A 60 degree cone gives yaw and pitch in plus or minus 30 degrees around +z.
                    // The direction (cosα sinθ, sinα, cosα cosθ) has unit length.
                    float range = 0.5f * mEmissionAngle * Mathf.Deg2Rad;
                    theta = UnityEngine.Random.Range( -range, range );
                    alpha = UnityEngine.Random.Range( -range, range );
                }
                else {
                    theta = UnityEngine.Random.Range( -Mathf.PI, Mathf.PI );
                    alpha = UnityEngine.Random.Range( -Mathf.PI * 0.5f, Mathf.PI * 0.5f );
                }
                float theta1 = Mathf.Sin( theta );
                float theta2 = Mathf.Cos( theta );
                float alpha1 = Mathf.Sin( alpha );
                float alpha2 = Mathf.Cos( alpha );

                // Spawn distance is uniform from 0 to mEmissionRadius along the emission
                // direction.
                float radiusFactor = UnityEngine.Random.Range( 0, mEmissionRadius );
                Vector3 dir = new Vector3( alpha2 * theta1, alpha1, alpha2 * theta2 );
                // In world space the direction is rotated, and below the position is offset, by
                // the widget transform, since that transform does not carry these particles.
                if ( !mLocalSpace ) {
                    dir = mTrans.localRotation * dir;
                }
                p.mPosition = dir * radiusFactor;
                if ( !mLocalSpace ) {
                    p.mPosition += mTrans.localPosition;
                }
                p.mVelocity = dir;
            }
            break;
            case EmissionShape.Circle: {
                float theta = UnityEngine.Random.Range( -Mathf.PI, Mathf.PI );
                float r = UnityEngine.Random.Range( 0, mEmissionRadius );

                float sint = Mathf.Sin( theta );
                float cost = Mathf.Cos( theta );

                // Circle emission lies in the XZ plane and moves outward.
                Vector3 dir = new Vector3( sint, 0, cost );
                if ( !mLocalSpace ) {
                    dir = mTrans.localRotation * dir;
                }
                p.mPosition = dir * r;
                if ( !mLocalSpace ) {
                    p.mPosition += mTrans.localPosition;
                }
                p.mVelocity = dir;
            }
            break;
            case EmissionShape.Box: {
                // Box emission always moves along +z (rotated), from a position uniform within
                // plus or minus each dimension.
                Vector3 dir = new Vector3( 0, 0, 1 );
                if ( !mLocalSpace ) {
                    dir = mTrans.localRotation * dir;
                }
                p.mPosition = new Vector3( UnityEngine.Random.Range( -mEmissionDimensionX, mEmissionDimensionX ),
                                            UnityEngine.Random.Range( -mEmissionDimensionY, mEmissionDimensionY ),
                                            UnityEngine.Random.Range( -mEmissionDimensionZ, mEmissionDimensionZ ) );
                if ( !mLocalSpace ) {
                    p.mPosition += mTrans.localPosition;
                }
                p.mVelocity = dir;
            }
            break;
        }

        float tmpSpeed = UnityEngine.Random.Range( mSpeedMin, mSpeedMax );
        if ( UnityEngine.Random.value < mSpeedAbnormalAmount * 0.01f ) {
            tmpSpeed *= mSpeedAbnormalValue;
        }
        // Direction times speed; the direction has unit length for every shape.
        p.mVelocity *= tmpSpeed;


        // Caculate particles-rotation
        p.mOrigSize = UnityEngine.Random.Range( mSizeMin, mSizeMax );
        p.mScale = Vector3.one * p.mOrigSize;
        if ( mRandomRotation ) {
            p.mRotation = MathU.RandomRotation( UnityEngine.Random.Range( mTiltMin, mTiltMax ) );
        }
        else {
            p.mRotation = Quaternion.identity;
        }

        p.mColor = UnityEngine.Random.ColorHSV( mHSVColorMin.x, mHSVColorMax.x,
                                                mHSVColorMin.y, mHSVColorMax.y,
                                                mHSVColorMin.z, mHSVColorMax.z,
                                                mHSVColorMin.w, mHSVColorMax.w );
        // Kept so the lifetime curve can scale alpha from its spawn value.
        p.mOrigAlpha = p.mColor.a;

        float tmpMass = UnityEngine.Random.Range( mMassMin, mMassMax );
        if ( UnityEngine.Random.value < mMassAbnormalAmount * 0.01f ) {
            tmpMass *= mMassAbnormalValue;
        }
        // Masses at or below 0.00001 get invMass 10000 instead of a division by a tiny value.
        if ( tmpMass > 0.00001f ) {
            p.mInvMass = 1 / tmpMass;
        }
        else {
            p.mInvMass = 10000;
        }
        p.mMass = tmpMass;


        p.mAge = 0f;
        p.mLifetime = UnityEngine.Random.Range( mLifetimeMin, mLifetimeMax );
        p.mAlive = true;
    }

    protected void SetAtlasSprite( UISpriteData sp ) {
        mChanged = true;
        mSpriteSet = true;
        if ( sp != null ) {
            mSprite = sp;
            mSpriteName = mSprite.name;
        }
        else {
            // A null sprite keeps the current sprite's name, if there is one.
            mSpriteName = (mSprite == null) ? string.Empty : mSprite.name;
            mSprite = sp;
        }
    }

    public void Reset() {
        // Kills every particle but leaves mPlaying and mVisible unchanged; Play sets those.
        mFreezed = mDefaultFreezed;
        mEmissionPaused = false;
        mLeashed = false;
        mPulling = false;
        mPullingColor = false;
        mSystemAge = 0;
        if (mParticles != null) foreach ( var p in mParticles ) {
            p.mAlive = false;
        }
    }

    public void Play() {
        // Restarts the duration timer without clearing live particles.
        mPlaying = true;
        mVisible = true;
        mSystemAge = 0;
    }

    public void Freeze() {
        mFreezed = true;
    }

    public void Unfreeze() {
        mFreezed = false;
    }

    public void Leash() {
        mLeashed = true;
        mLeash = 0;
    }

    public void Unleash() {
        mLeashed = false;
    }

    public void PauseEmitting() {
        mEmissionPaused = true;
    }

    public void ResumeEmitting() {
        mEmissionPaused = false;
    }

    public void Pull( Vector3 pullPosition, float strength, float cushion ) {
        mPulling = true;
        mPullPosition = pullPosition;
        mPullStrength = strength;
        // Every slot, dead ones included, gets a random offset within plus or minus cushion on
        // each axis. ResetParticle never changes mCushion, so particles spawned later keep theirs
        // and the cloud gathers around the target instead of collapsing to a point.
        if (mParticles != null) foreach ( var p in mParticles ) {
            p.mCushion = new Vector3( UnityEngine.Random.Range( -cushion, cushion ), UnityEngine.Random.Range( -cushion, cushion ), UnityEngine.Random.Range( -cushion, cushion ) );
        }
    }

    public void PullColor( Color color ) {
        // Colour blending only happens inside the pulling branch, and StopPulling leaves this flag
        // set.
        mPullingColor = true;
        mPullColor = color;
    }

    public void StopPulling() {
        mPulling = false;
    }

    public void SetForce( Vector3 force, bool tangentSpace ) {
        mForceX = force.x;
        mForceY = force.y;
        mForceZ = force.z;
        mForceInTangentSpace = tangentSpace;
    }

    public void StopLooping() {
        // From now on mSystemAge advances until it passes mDuration.
        mLooping = false;
    }

    public void SetEmission( EmissionShape shape, float angle ) {
        mEmissionShape = shape;
        mEmissionAngle = angle;
    }

    /// <summary>
    /// Attaches flare objects to live particles whose average scale is at most sizeThreshold. Each
    /// one is accepted with probability density, up to max flares. Flares are parented to the panel
    /// and updated from OnFill.
    /// </summary>
    public void AddLensFlare( GameObject lfTemplate, float sizeThreshold, float density, int max ) {

        int lfCount = 0;
        
        foreach ( var p in mParticles ) {
            if ( !p.mAlive ) {
                continue;
            }
            if ( lfCount >= max ) {
                break;
            }
            if ( ( p.mScale.x + p.mScale.y + p.mScale.z ) * 0.333f > sizeThreshold ) {
                continue;
            }
            if ( UnityEngine.Random.value > density ) {
                continue;
            }

            var lfObj = (GameObject)Instantiate( lfTemplate );
            lfObj.transform.SetParent( panel.transform, false );

            p.mLF = lfObj.GetComponent<FakeLensFlare>();

            ++lfCount;
        }
    }
}
