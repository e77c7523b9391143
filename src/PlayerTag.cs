/*
 * A floating tag above a player, placed in screen space each LateUpdate and faded with a short
 * alpha tween. Enemy tags show only while the local player can see them, and tags of dead
 * non-local players are hidden. Labels turn grey during death and get their colours back on
 * revival. Ailment icons are created, updated and destroyed from the player's remaining durations,
 * and the local tag also tracks augment types. A local tag binds itself to Player.controlled;
 * other tags are bound through Set.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class PlayerTag : MonoBehaviour
{
    public static readonly Color32 allyColor = new Color32(86, 171, 4, 255);
    public static readonly Color32 enemyColor = new Color32(241, 35, 0, 255);

    public static readonly Color32 allyColor2 = new Color32(87, 186, 223, 255);
    public static readonly Color32 enemyColor2 = new Color32(226, 57, 100, 255);

    /// <summary>
    /// The tag flagged local registers itself here in Awake and clears it in OnDestroy.
    /// </summary>
    public static PlayerTag controlled = null;
    /// <summary>
    /// Global switch read in every LateUpdate; while it is false, every tag fades to zero alpha.
    /// </summary>
    public static bool visible = false;
    
    public bool dynamic = true;
	public float altitude = 3.0f;
    public UILabel vehicleName;
    public UILabel playerName;
    public UISprite arrow;
    public float depth;
    public UIGrid starGrid;
    public UIGrid ailmentGrid;
    public GameObject ailmentIconTemplate;
    public bool local;

    public Player player
    {
        get
        {
            return mPlayer;
        }
    }

    class AilmentIcon
    {
        public short mType;
        public GameObject mRoot;
        public UISprite mIcon;
        public UISprite mProgress;
        public UILabel mCountdown;
        public float mDuration;
        public float mRemainLife;
    }

    /// <summary>
    /// Inclusive type ranges scanned every frame: 1 to 8 for each tag, and 200 to 204 for the local
    /// tag only.
    /// </summary>
    private const short displayingAilmentFirst = 1;
    private const short displayingAilmentLast = 8;
    private const short displayingAugmentFirst = 200;
    private const short displayingAugmentLast = 204;

    private Player mPlayer;
    private UIRect mRect;
    private bool mSet;

    /// <summary>
    /// Live icons keyed by type; an entry lasts until its remaining duration reaches zero.
    /// </summary>
    private Dictionary<short, AilmentIcon> mAilmentIcons = new Dictionary<short, AilmentIcon>();

    /// <summary>
    /// The last alpha a tween was started toward, so a new tween begins only when the wanted alpha
    /// changes.
    /// </summary>
    private float mTargetAlpha = 1f;
    /// <summary>
    /// Label colours saved on death and restored on revival.
    /// </summary>
    private Color mColorCache;
    private Color mColorCache2;

    private bool mDead;

    private void Awake()
    {
        if (local)
        {   
            controlled = this;
        }

        mRect = GetComponent<UIRect>();

		Events.Subscribe(EventEnum.GameLoaded, OnGameLoaded);
        Events.Subscribe<Player>(EventEnum.Respawn, OnRespawn);
    }

    private void OnDestroy()
    {
        if (controlled == this)
        {
            controlled = null;
        }
    }

    private void Start()
    {
        if(mPlayer != null)
        {
            // The arrow uses enemyColor when the team differs from Player.controlled's team, and
            // allyColor otherwise.
            Color32 c = player.generalInfo.mTeam != Player.controlled.generalInfo.mTeam ? enemyColor : allyColor;
            
            if(arrow)
            {
                arrow.color = c;
            }
        }
    }
    
    private void Update()
    {
        UpdateAilmentIcon();
    }
    
    private void LateUpdate()
    {       
        float alpha = visible ? 1f : 0f;

        // Binds a local tag that has not been set by GameLoaded.
        if (mPlayer == null && local && !mSet)
        {
            Set(Player.controlled);
        }

		if(mPlayer != null)
		{	
			// Enemy tags keep their alpha only while visibleByLocalPlayer is true; allied tags are
			// unaffected.
			if(mPlayer.generalInfo.mTeam != Player.controlled.generalInfo.mTeam)
			{
				bool close = mPlayer.visibleByLocalPlayer;
				
				if(!close)
				{
					alpha *= 0f;
				}			
				else alpha *= 1f;
			}
		}
		
        // From here mPlayer is read without checks, so the tag needs a bound player. The tag is
        // placed altitude units above the player, converted at depth.
        if (dynamic)
        {
			Vector3 pos = mPlayer.transform.localPosition;
			pos.y += altitude;
            transform.localPosition = GameUtility.WorldToScreenPosition(pos, depth);
        }

        // Dead non-local players vanish, while the local tag stays visible but greyed.
        if (!mPlayer.alive && !local)
        {
            alpha = 0f;
        }
        
        // mDead makes the greying run once per death and keeps the pre-death colours from being
        // overwritten by the grey.
        if (!mDead && !mPlayer.alive)
        {
            if (vehicleName != null)
            {
                mColorCache = vehicleName.color;
                vehicleName.color = new Color(0.2f, 0.2f, 0.2f, 0.8f);
            }

            if (playerName != null)
            {
                mColorCache2 = playerName.color;
                playerName.color = new Color(0.2f, 0.2f, 0.2f, 0.8f);
            }
            
            mDead = true;
        }

        // On revival the saved colours return; OnRespawn may also have set and cached fresh ones.
        if(mDead && mPlayer.alive)
        {
            if (vehicleName != null)
            {
                vehicleName.color = mColorCache;
            }

            if (playerName != null)
            {
                playerName.color = mColorCache2;
            }

            mDead = false;
        }

        // A tween starts only on a change. For example, visible turning false starts one 0.2 s
        // fade to 0, and later frames that still want 0 start nothing.
        if (!Mathf.Approximately(mTargetAlpha, alpha))
        {         
            mTargetAlpha = alpha;
            TweenAlpha.Begin(mRect.gameObject, 0.2f, alpha);
        }
    }
        
    private void UpdateAilmentIcon()
    {
        bool needGridReposition = false;
        // Expired types are collected during the scan and removed afterwards; any removal forces a
        // grid reposition.
        List<short> expired = new List<short>();

        for (short ailment = displayingAilmentFirst; ailment <= displayingAilmentLast; ailment++)
        {   
            needGridReposition |= UpdateAilmentIcon(ailment, expired);
        }
        
        if(local)
        {
            for (short augment = displayingAugmentFirst; augment <= displayingAugmentLast; augment++)
            {
                needGridReposition |= UpdateAilmentIcon(augment, expired);
            }
        }

        foreach (short expiredAilment in expired)
        {
            DestroyImmediate(mAilmentIcons[expiredAilment].mRoot);
            mAilmentIcons.Remove(expiredAilment);
            needGridReposition = true;
        }

        if(needGridReposition)
        {
            // Repositions at most once per frame, and only when an icon was added or removed.
            ailmentGrid.Reposition();
        }
    }
    
    private bool UpdateAilmentIcon(short type, List<short> expired)
    {
        bool needGridReposition = false;

        // Remaining seconds for this type; zero or less means the type is inactive.
        float remainLife = mPlayer.AilmentDuration((AilmentType)type);

        AilmentIcon ailmentIcon = null;
        // An icon is created only for a type that is not yet shown and has time left.
        if (mAilmentIcons.TryGetValue(type, out ailmentIcon) == false && remainLife > 0.0f)
        {
            ailmentIcon = new AilmentIcon();
            GameObject go = (GameObject)Instantiate(ailmentIconTemplate);
            ailmentIcon.mType = type;
            ailmentIcon.mRoot = go;
            ailmentIcon.mIcon = GameUtility.Find<UISprite>(go.transform, "Icon");
            ailmentIcon.mCountdown = GameUtility.Find<UILabel>(go.transform, "Countdown");
            ailmentIcon.mProgress = GameUtility.Find<UISprite>(go.transform, "Progress");
            ailmentIcon.mDuration = ailmentIcon.mRemainLife = 0.0f;

            // Only type 7 keeps its countdown label.
            if(ailmentIcon.mType != 7 && ailmentIcon.mCountdown != null)
            {
                ailmentIcon.mCountdown.enabled = false;
            }

            go.transform.SetParent(ailmentGrid.transform, false);

            // Binds the sprite named ailment_ plus the type number, for example ailment_3, from
            // AilmentAtlas.
            ABM.Bind("ui/battle/icons", "AilmentAtlas", string.Format("ailment_{0}", type.ToString()), ailmentIcon.mIcon);

            mAilmentIcons.Add(type, ailmentIcon);

            needGridReposition = true;
        }

        if (ailmentIcon != null)
        {
            // Whole seconds before the update, so the countdown text is rewritten only when the
            // integer part changes.
            int oldRemainLifeInt = (int)ailmentIcon.mRemainLife;

            // A rise of more than 0.8 s over the last value is taken as a new or refreshed effect
            // and becomes the full duration. For example, last 2.0 and now 10.0 sets the duration
            // to 10, so the bar refills.
            if (remainLife > ailmentIcon.mRemainLife + 0.8f)
            {
                ailmentIcon.mDuration = remainLife;
            }

            ailmentIcon.mRemainLife = remainLife;

            if (ailmentIcon.mProgress != null)
            {
                // Remaining time over full duration: 5 of 10 seconds gives 0.5.
                ailmentIcon.mProgress.fillAmount = ailmentIcon.mRemainLife / ailmentIcon.mDuration;
            }

            if (ailmentIcon.mCountdown != null && ailmentIcon.mType == 7)
            {
                int newRemainLifeInt = (int)ailmentIcon.mRemainLife;
                if (oldRemainLifeInt != newRemainLifeInt)
                {
                    ailmentIcon.mCountdown.text = GameUtility.Italic(newRemainLifeInt.ToString());
                }
            }

            // An icon whose time has run out is queued for removal by the caller.
            if (ailmentIcon.mRemainLife <= 0.0f)
            {
                expired.Add(type);
            }
        }

        return needGridReposition;
    }

    /// <summary>
    /// Binds only a local tag that is not set yet.
    /// </summary>
    public void OnGameLoaded()
    {
        if (local && !mSet)
        {
            Set(Player.controlled);
        }    
    }

    private void OnRespawn(Player player)
    {
        // Only the tag bound to the respawning player reacts. It rewrites its texts and picks
        // enemyColor2 or allyColor2 against the controlled player's team, then caches them as the
        // colours to restore.
        if(player == mPlayer)
        {
            if(vehicleName)
            {
                vehicleName.text = GameUtility.Bold(VehicleUtils.NameOf(player.currentLoadout.mVehicleKind));
                vehicleName.color = player.generalInfo.mTeam != Player.controlled.generalInfo.mTeam ? enemyColor2 : allyColor2;
                mColorCache = vehicleName.color;
            }

            if (playerName)
            {   
                playerName.text = GameUtility.Bold(player.playerName);
                playerName.color = player.generalInfo.mTeam != Player.controlled.generalInfo.mTeam ? enemyColor2 : allyColor2;
                mColorCache2 = playerName.color;
            }
        }
    }

    /// <summary>
    /// Setting mSet stops the local tag's automatic binding.
    /// </summary>
    public void Set(Player player)
    {   
		mSet = true;
		mPlayer = player;
	}
}
