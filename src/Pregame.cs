/*
 * A pre-match loading screen. It shows the map name and one tag per matchup player, split between
 * a grid for the local team and a grid for opponents. It also shows a smoothed load bar and a
 * countdown to deadline. Local progress is sent to the forward server, and progress messages from
 * others update their tags; the subscription is made in Awake and dropped in OnDestroy. done turns
 * true once the smoothed bar passes 0.999.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class Pregame : MonoBehaviour
{
    private static Pregame mInstance;
    public static double deadline;
    public static bool done;

    public UILabel mapName;
    public UITexture background;
    public UIGrid grid1;
    public UIGrid grid2;
    public GameObject entryTemplate;
    public GameObject entryTemplateFlipped;

    public UIProgressBar progression;

    public UILabel countdown;

    private float mProgression;
    private float mLastNotifiedProgression;
    private float mLastNotifiedTime;

    private bool mInitialized;

    private Dictionary<short, PregameTag> mTags = new Dictionary<short, PregameTag>();

	private void Awake()
	{
        mInstance = this;
        done = false;

		MapTable.Data mapData = MapTable.Get(Matchup.map);
        mapName.text = Localization2.GetBold("map_name_" + mapData.mKind);
        
		Servers.Forward.Subscribe(UserMessage.GameLoadProgression, OnMsgGameLoadProgression);
    }
    
    private void OnDestroy()
    {
        Servers.UnsubForward(UserMessage.GameLoadProgression);
        mInstance = null;
    }

    private void Update()
    {
        if (!mInitialized)
        {
            Initialize();
        }

        // Eases toward the loader's value at rate 8 per second; at 60 fps each frame closes about
        // 13% of the gap.
        mProgression = Mathf.Lerp(mProgression, GameLoader.loadProgression, Time.deltaTime * 8.0f);
        progression.value = mProgression;

        if(mProgression > 0.999f)
        {
            done = true;
        }

        // Sends only when progress has risen and more than 0.5 s has passed since the last send,
        // so a stall sends nothing.
        if (GameLoader.loadProgression > mLastNotifiedProgression && Time.time - mLastNotifiedTime > 0.5f)
        {
            NetPacket packet = NetPacket.Create(UserMessage.GameLoadProgression);
            packet.Push(GameLoader.loadProgression);
            Servers.Forward.Send(packet);
            mLastNotifiedProgression = GameLoader.loadProgression;
            mLastNotifiedTime = Time.time;
        }

        // Seconds left before deadline by server time, floored at 0 and truncated: 12.7 shows 12.
        countdown.text = GameUtility.Bold(((int)Mathf.Max((float)(deadline - Timer.gameServerTime), 0f)).ToString());
    }

	private void OnMsgGameLoadProgression(BinaryReader br)
	{
		// Payload is a 16-bit id followed by a float progression. The id is compared against mTags
		// keys, which are the keys of Matchup.players.
		short accountID = br.ReadInt16();
		float progression = br.ReadSingle();

		foreach (KeyValuePair<short, PregameTag> kp in mTags)
        {
			if(kp.Key == accountID)
			{
                kp.Value.SetProgression(progression);
			}
        }
    }

    private void Initialize()
    {
        mInitialized = true;
        
        // The local team is found by matching account id; if no entry matches, team 0 is treated
        // as local.
        short myTeam = 0;

        foreach (KeyValuePair<short, DataStructure.GamePlayer> kp in Matchup.players)
        {
			if(kp.Value.mAccountID == LocalAccount.Data.mAccountID)
			{
				myTeam = kp.Value.mTeam;
			}
        }
        
        short[] counter = new short[2];

        foreach (KeyValuePair<short, DataStructure.GamePlayer> kp in Matchup.players)
        {
            PregameTag tag = null;

			if(kp.Value.mTeam == myTeam)
			{
				tag = ((GameObject)Instantiate(entryTemplate)).GetComponent<PregameTag>();
				tag.Setup(kp.Value);
				tag.transform.SetParent(grid1.transform, false);   
				++counter[0];    
			}
			else
			{
				tag = ((GameObject)Instantiate(entryTemplateFlipped)).GetComponent<PregameTag>();
				tag.Setup(kp.Value);
				tag.transform.SetParent(grid2.transform, false);
				++counter[1];
			}

            mTags.Add(kp.Key, tag);

            // Entries with account id 0 are shown as fully loaded at once.
            if(kp.Value.mAccountID == 0)
            {
                tag.SetProgression(1f);
            }
        }

        grid1.Reposition();
        grid2.Reposition();
    }
    
    public static void Remove()
    {
        if(mInstance != null)
        {
            Destroy(mInstance.gameObject);
        }
    }
}
