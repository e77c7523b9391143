/*
 * Fetches the game server list from a configured host, parses it into the shared static ServerInfo
 * and keeps it refreshed. Start downloads once, and Update then repeats the download every ten
 * seconds. Each finished download replaces the list, sorts it by zone id, sets Synced and fires
 * LoginServerListLoad. That event drives OnServerListLoad, which selects the zone remembered in
 * PlayerPrefs, or the first server when nothing is selected yet.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using quicksdk;

public class LocalServers : MonoBehaviour {
    
    public class ServerData
    {
        public int zoneId;      //zone id for index regist
        public string ip;
        public int port;
        public string name;

        public ServerStatus status;
        public bool recommend;

        /// <summary>
        /// The selection is shared by all instances and survives list reloads, because downloads
        /// replace the list entries but not this reference.
        /// </summary>
        private static ServerData mSelected = null;
        public override string ToString ()
        {
            return string.Format(Localization2.Get("login_server_name"), zoneId, name);
        }
        public string ToDebugString()
        {
            return "zoneId: "+zoneId+
                ",/tip: "+ip+
                ",/tport: "+port+
                ",/tname "+name+
                ",/tstatus "+status+
                ",/trecommend "+recommend;
        }

        public static ServerData Selected {get{return mSelected;}}
        public static void Select(ServerData target) {mSelected = target;}
    }
    public class ServerInfo
    {
        public int serverCount = 0;
        public List<ServerData> servers = new List<ServerData>();
    }
	[SerializeField]
	string url;

    static ServerInfo mServerInfo = new ServerInfo();
    public static ServerInfo Info {get{return mServerInfo;}}

    static bool mSynced = false;
    public static bool Synced {get{ return mSynced;}}
	// Use this for initialization
	void Start () {
		// Starting at 8 makes the first repeat download come about 2 seconds after Start.
		ticks = 8;
		DownloadServerList();

		Events.Subscribe( EventEnum.LoginServerListLoad, OnServerListLoad );
	}
	float ticks = 0;
	float interval = 10;

	// Update is called once per frame
	void Update () {
		ticks+=Time.deltaTime;
		if(ticks>interval){
			DownloadServerList();
			// Subtracting keeps the overshoot, so downloads stay on a 10-second cadence.
			ticks-= interval;
		}
	}

	void DownloadServerList()
	{
		if(!string.IsNullOrEmpty(url)){
			// The coroutine is started by method name, so renaming DownLoadServerInfo breaks this
			// call.
			StartCoroutine("DownLoadServerInfo", GetListFileName(url));
		}
	}

	void OnServerListLoad()
	{
		int lastServer = GetLastServer();

		if ( lastServer >= 0 ) {
			for(int i =0;i<mServerInfo.serverCount; i++ ) {
				if( lastServer == mServerInfo.servers[i].zoneId ) {
					ServerData.Select( mServerInfo.servers[i] );
					break;
				}
			}
		}
		// Falls back to the first server only when nothing has been selected before, including a
		// selection made from an earlier list.
		if ( ServerData.Selected == null ) {
			if ( mServerInfo.serverCount > 0 ) {
				ServerData.Select( mServerInfo.servers[0] );
			}
		}
	}

	public IEnumerator DownLoadServerInfo(string url)   
	{
		using ( WWW www = new WWW( url ) ) {
			yield return www;
			using ( MemoryStream sIn = new MemoryStream( www.bytes ) ) {
				StreamReader sr = new StreamReader( sIn );
				
				mServerInfo.servers.Clear();
				mServerInfo.serverCount = 0;
				// Format: a server count, then six lines for each server: zone id, name, ip, port,
				// status number and recommend flag (1 means true). int.Parse throws when lines run
				// out, because GetLine then returns an empty string.
				int count = int.Parse( GetLine( ref sr ) );
				
				for ( int i = 0; i < count; ++i ) {
					ServerData newServer = new ServerData();
					newServer.zoneId = int.Parse(GetLine(ref sr));
					newServer.name = GetLine(ref sr);
					newServer.ip = GetLine(ref sr);
					newServer.port = int.Parse(GetLine(ref sr));
					newServer.status = (ServerStatus)int.Parse(GetLine(ref sr));
					newServer.recommend = (1==int.Parse(GetLine(ref sr)))?true:false;
					mServerInfo.servers.Add( newServer );
					mServerInfo.serverCount = mServerInfo.servers.Count;
				}
				
				sIn.Close();
				
				mServerInfo.servers.Sort(
						(x, y) => { return x.zoneId.CompareTo(y.zoneId); }
				);
			}
		}
		mSynced = true;
		Events.Invoke( EventEnum.LoginServerListLoad );
	}
	
	/// <summary>
	/// Returns the next trimmed line that is neither blank nor starting with //; at end of stream
	/// it returns the last line read, or an empty string if none was read.
	/// </summary>
	string GetLine(ref StreamReader reader)
	{
		string ret = string.Empty;
		while(!reader.EndOfStream)
		{
			ret = reader.ReadLine().Trim();
			if (string.Empty == ret) {
				
			} else if (ret.StartsWith("//")) {
			} else {
				break;
			}
		}
		return ret;
	}

    static string GetListFileName(string ip) {
        string url;
        // Under the QuickSDK publisher the request goes to a script that takes the SDK channel
        // type; otherwise a static text file is fetched.
        if (Defines.Publisher == EPublisher.QUICKSDK) {
            url = "http://" + ip + "/download/ServerList.php?channel=" + QuickSDK.getInstance().channelType();
        } else {
            url = "http://" + ip + "/download/ServerList.txt";
        }
        return url;
    }
	public static int GetLastServer()
	{
		// -1 means no server has been saved yet.
		return PlayerPrefs.GetInt("lastServer", -1);
	}
	public static void SetLastServer(int lastServer)
	{
		PlayerPrefs.SetInt("lastServer", lastServer);
	}
    public static ServerData GetByZoneID(int zoneID) {
        if(mServerInfo != null) {
            for(int i = 0, imax = mServerInfo.serverCount; i < imax; ++i) {
                    if(mServerInfo.servers[i].zoneId == zoneID) {
                            return mServerInfo.servers[i];
                    }
            }
        }
        return null;
    }
}
