/*
 * Loads Unity asset bundles listed in list.txt files, choosing for each bundle between a copy
 * shipped in streaming assets and a newer copy downloaded to persistent data. StartUp builds the
 * static proxy table from both lists. CheckVersion, TickDownload and FinishDownload then compare
 * it against a server list, fetch changed bundles one at a time and merge them back, rewriting the
 * persistent list. Prepare and PrepareLevel queue named requests on a proxy, and the component's
 * Update opens the bundle asynchronously, issues the load and runs callbacks. Load does the same
 * work synchronously, and Sweep unloads idle bundles when the loaded total grows too large.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class ABM : MonoBehaviour {
    /// <summary>
    /// Handle returned by Prepare and PrepareLevel; callers poll it instead of holding the
    /// underlying AsyncOperation.
    /// </summary>
    public interface Request {
        bool finished { get; }
        float progress { get; }
        Object asset { get; }
    }

    // public

    public delegate void RequestFinishCallback(Object asset);

    // public data

    public enum VersionStatus {
        Undefined,
        Checking,
        Failed,
        Ready
    }

    // private

    public class BundleInfo {
        /// <summary>
        /// Relative bundle path, used both as the key in mProxies and as the file name under the
        /// internal, external or server directory.
        /// </summary>
        public string mPath;
        /// <summary>
        /// Compared against other list entries to pick between internal and external copies and to
        /// decide what to download.
        /// </summary>
        public int mVersion;
        /// <summary>
        /// Byte size from the list file; Sweep adds these up as the memory estimate and
        /// TickDownload counts it as fully downloaded.
        /// </summary>
        public ulong mSize;
        public Hash128 mHash;
    }

    /// <summary>
    /// Fields in a list.txt line may be separated by any run of spaces or tabs, because ReadEntry
    /// removes empty entries.
    /// </summary>
    private static char[] mSeparator = new char[] { ' ', '\t' };

    // private data

    private static string mServer = "http://203.0.113.10/AssetBundles/";

    private static string mExternalDir = "";
    private static string mInternalDir = "";
    /// <summary>
    /// Same internal directory written as a URL, since StartupInternal reads it through WWW rather
    /// than File.
    /// </summary>
    private static string mInternalWWWDir = "";

    /// <summary>
    /// Server root plus a platform subfolder, set in Awake; CheckVersion and TickDownload build
    /// every request URL from it.
    /// </summary>
    private static string mHost = "";

    /// <summary>
    /// When true, CheckVersion reports Ready at once without contacting the server.
    /// </summary>
    private static bool mDontCheckVersion = false;
    /// <summary>
    /// One proxy per bundle path, static so that the static Prepare and Load methods and the Update
    /// of the component instance share it.
    /// </summary>
    private static Dictionary<string, ABProxy> mProxies = new Dictionary<string, ABProxy>();
    private static VersionStatus mVersionStatus = VersionStatus.Undefined;
    private static List<Downloader> mDownloaders = new List<Downloader>();
    private static DownloadInfo mDownloadInfo = new DownloadInfo();

    // private implementation

    private class RequestImpl : Request {
        public bool finished {
            // Stays false until Update has opened the bundle and issued the load, even if the
            // bundle is already cached.
            get { return mOp != null && mOp.isDone; }
        }

        public float progress {
            get {
                if (mOp != null) {
                    return mOp.progress;
                }

                return 0.0f;
            }
        }

        /// <summary>
        /// The callback is added even when it is null, so the list can hold null entries; Update
        /// skips them.
        /// </summary>
        public RequestImpl(bool isLevel, string assetname, RequestFinishCallback callback = null) {
            mIsLevel = isLevel;
            mAssetName = assetname;
            mOp = null;
            mCallback.Add(callback);
        }
        
        /// <summary>
        /// Only asset loads yield an object here; a level request wraps a scene operation, so it
        /// returns null even when done.
        /// </summary>
        public Object asset {
            get {
                if (mOp != null && mOp.isDone) {
                    AssetBundleRequest abreq = mOp as AssetBundleRequest;
                    if (abreq != null) {
                        return abreq.asset;
                    }
                }

                return null;
            }
        }

        public bool mIsLevel;
        public string mAssetName;
        public AsyncOperation mOp;
        /// <summary>
        /// Several callers may wait on the same asset; Prepare appends to this list, and Update
        /// invokes and clears it once the load is done.
        /// </summary>
        public List<RequestFinishCallback> mCallback = new List<RequestFinishCallback>(); 
    }

    // main body

    private class ABProxy {
        public ABProxy(BundleInfo info, bool isInternal) {
            mInfo = info;
            mInternal = isInternal;
            // A zero time means a bundle that was never requested counts as idle from the start.
            mLastActiveTime = 0.0f;
        }

        public BundleInfo mInfo;
        public AssetBundle mBundle;
        public bool mInternal;
        /// <summary>
        /// Non-null while an asynchronous open is in flight; Load checks it so that it does not
        /// open the same bundle a second time synchronously.
        /// </summary>
        public AssetBundleCreateRequest mCreateRequest;
        public float mLastActiveTime;
        /// <summary>
        /// Keyed by asset or scene name, so repeated asset requests for one name share a single
        /// RequestImpl.
        /// </summary>
        public Dictionary<string, RequestImpl> mRequests = new Dictionary<string, RequestImpl>();
    }


    // configs

    private const float sweepInterval = 5.0f;
    private const float sweepKeepDuration = 30.0f; // 30 seconds
    /// <summary>
    /// Example: three loaded bundles listed at 4 MB each total 12 MB, which is above this
    /// threshold, so Sweep unloads those idle for more than 30 seconds.
    /// </summary>
    private const ulong sweepThreshold = 10 * (ulong)1048576; // 10 MB

    // private

    private float mSweepTimer;


    private void Awake() {
        mExternalDir = Application.persistentDataPath + "/";
        mInternalDir = Application.streamingAssetsPath + "/";

        // init www dir
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            mInternalWWWDir = "file://" + mInternalDir;
        }
        else if (Application.isMobilePlatform || Application.isConsolePlatform) {
            mInternalWWWDir = mInternalDir;
        }
        else { // For standalone player.
            mInternalWWWDir = "file://" + mInternalDir;
        }

        // An empty server string turns off version checking, and mHost is then left empty.
        if (string.IsNullOrEmpty(mServer)) {
            mDontCheckVersion = true;
        }
        else {
            mDontCheckVersion = false;
            mHost = mServer;
            if (Application.platform == RuntimePlatform.Android) {
                mHost += "Android/";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                mHost += "iOS/";
            }
            else {
                mHost += "x86/";
            }
        }

        // subscribe events
        Events.Subscribe(EventEnum.Lobby, OnLobby);
    }

    /// <summary>
    /// Sweep runs only when the lobby event fires, and it is further throttled by sweepInterval.
    /// </summary>
    private void OnLobby() {
        Sweep();
    }

    private void OnDestroy() {
        foreach (KeyValuePair<string, ABProxy> kv in mProxies) {
            ABProxy proxy = kv.Value;
            if (proxy.mBundle != null) {
                // Unload(false) frees the bundle but keeps objects already loaded from it alive.
                proxy.mBundle.Unload(false);
                proxy.mBundle = null;
                proxy.mRequests.Clear();
            }
        }

        mProxies.Clear();
    }

    private void Update() {
        foreach (KeyValuePair<string, ABProxy> kv in mProxies) {
            ABProxy proxy = kv.Value;
            // Ensure loaded
            if (proxy.mRequests.Count > 0 && proxy.mBundle == null) {
                if (proxy.mCreateRequest == null) {
                    if (proxy.mInternal) {
                        proxy.mCreateRequest = AssetBundle.LoadFromFileAsync(mInternalDir + kv.Key);
                    }
                    else {
                        proxy.mCreateRequest = AssetBundle.LoadFromFileAsync(mExternalDir + kv.Key);
                    }
                }

                if (proxy.mCreateRequest.isDone) {
                    proxy.mBundle = proxy.mCreateRequest.assetBundle;
                    proxy.mCreateRequest = null;
                }
            }

            // Iterates over a copy of the requests so that callbacks which call Prepare on the
            // same proxy cannot change the dictionary being enumerated.
            foreach (KeyValuePair<string, RequestImpl> kv1 in new List<KeyValuePair<string, RequestImpl>>(proxy.mRequests)) {
                if (kv1.Value.mOp == null && proxy.mBundle != null) { // ensure issued
                    if (kv1.Value.mIsLevel) {
                        // Scenes load additively, by name, once the bundle holding them is open;
                        // the bundle itself is not used in the call.
                        kv1.Value.mOp = SceneManager.LoadSceneAsync(kv1.Key, LoadSceneMode.Additive);
                    }
                    else {
                        kv1.Value.mOp = proxy.mBundle.LoadAssetAsync(kv1.Key);
                    }
                }

                // Callbacks run only for asset loads; a finished scene load has its callbacks
                // cleared without invoking them. Clearing keeps later frames from calling them
                // again.
                if (kv1.Value.mOp != null && kv1.Value.mOp.isDone && kv1.Value.mCallback.Count > 0) { // finished, do callback
                    AssetBundleRequest req = kv1.Value.mOp as AssetBundleRequest;
                    if (req != null) {
                        for (int i = 0; i < kv1.Value.mCallback.Count; ++i) {
                            // Target.Equals(null) also catches Unity objects that have been
                            // destroyed, so only callbacks whose target object is still alive are
                            // invoked.
                            if (kv1.Value.mCallback[i] != null && kv1.Value.mCallback[i].Target != null && !kv1.Value.mCallback[i].Target.Equals(null)) {
                                kv1.Value.mCallback[i](req.asset);
                            }
                        }
                    }

                    kv1.Value.mCallback.Clear();
                }
            }
        }
    }

    private void Sweep() {
        // mSweepTimer starts at zero, so the first sweep can happen only after five seconds of
        // unscaled time, and then at most once every five seconds.
        if (Time.unscaledTime - mSweepTimer > sweepInterval) {
            mSweepTimer = Time.unscaledTime;

            ulong memoryFootprint = 0;
            foreach (ABProxy proxy in mProxies.Values) {
                if (proxy.mBundle == null) {
                    continue;
                }

                // The footprint uses the listed file sizes of the open bundles, not measured
                // memory.
                memoryFootprint += proxy.mInfo.mSize;
            }

            if (memoryFootprint > sweepThreshold) {
                float now = Time.unscaledTime;
                int numSwept = 0;
                foreach (ABProxy proxy in mProxies.Values) {
                    if (proxy.mBundle == null) {
                        continue;
                    }

                    // Example: a bundle last used at 100 s survives a sweep at 125 s but is
                    // unloaded at 131 s. Its pending requests are dropped too, so their callbacks
                    // never fire.
                    if (now - proxy.mLastActiveTime > sweepKeepDuration) {
                        proxy.mBundle.Unload(false);
                        proxy.mBundle = null;
                        proxy.mRequests.Clear();
                        numSwept++;
                    }
                }

                Debug.Log(string.Format("swept {0} bundles", numSwept.ToString()));
            }
        }
    }

    private static ABProxy Get(string path) {
        ABProxy result;

        if (mProxies.TryGetValue(path, out result)) {
            return result;
        }

        return null;
    }

    public static Request Prepare(string path, string assetname) {
        // The path is lowercased before lookup, so proxy keys read from list files must be
        // lowercase to match.
        path = path.ToLower();
        ABProxy proxy = Get(path);
        if (proxy != null) {
            RequestImpl sr;
            // An existing request is reused, so a second call for the same asset returns the same
            // handle; a new one is issued by the next Update.
            if (!proxy.mRequests.TryGetValue(assetname, out sr)) { // post new request
                sr = new RequestImpl(false, assetname);
                proxy.mRequests.Add(assetname, sr);
            }

            proxy.mLastActiveTime = Time.unscaledTime;

            return sr;
        }
        // Returns null for a path missing from every list file, which callers must check.
        return null;
    }

    public static Request Prepare(string path, string assetname, RequestFinishCallback callback) {
        path = path.ToLower();
        ABProxy proxy = Get(path);
        if (proxy != null) {
            RequestImpl sr;
            if (!proxy.mRequests.TryGetValue(assetname, out sr)) { // post new request
                sr = new RequestImpl(false, assetname, callback);
                proxy.mRequests.Add(assetname, sr);
            }
            else { // append callback
                // Each caller's callback is queued, including duplicates. If the load already
                // finished and its callbacks were cleared, this one is invoked by the next Update.
                sr.mCallback.Add(callback);
            }

            proxy.mLastActiveTime = Time.unscaledTime;

            return sr;
        }

        return null;
    }

    public static Request PrepareLevel(string path, string levelname) {
        path = path.ToLower();
        ABProxy proxy = Get(path);
        if (proxy != null) {
            RequestImpl sr = new RequestImpl(true, levelname);
            // A new request replaces any earlier one under the same scene name, so each call gets
            // a fresh scene load.
            proxy.mRequests[levelname] = sr;

            proxy.mLastActiveTime = Time.unscaledTime;

            return sr;
        }
        return null;
    }

    public static T Load<T>(string path, string assetname) where T : Object {
        if (string.IsNullOrEmpty(assetname)) {
            return null;
        }

        path = path.ToLower();

        Object result = null;
        ABProxy proxy = Get(path);
        if (proxy != null) {
            // A synchronous open is skipped while an asynchronous open is pending, so a call made
            // during that time returns null.
            if (proxy.mBundle == null && proxy.mCreateRequest == null) {
                if (proxy.mInternal) {
                    proxy.mBundle = AssetBundle.LoadFromFile(mInternalDir + proxy.mInfo.mPath);
                }
                else {
                    proxy.mBundle = AssetBundle.LoadFromFile(mExternalDir + proxy.mInfo.mPath);
                }
            }

            if (proxy.mBundle != null) {
                result = proxy.mBundle.LoadAsset(assetname);
                proxy.mLastActiveTime = Time.unscaledTime;
            }
        }

        // Returns null when the asset is missing or is not of type T.
        return result as T;
    }


    // startup
    public static void StartUp() {
        mProxies.Clear();

        // Internal bundles are read first so that StartupExternal can replace entries for which
        // the downloaded copy is newer.
        StartupInternal();
        StartupExternal();
    }

    private static void StartupInternal() {
        WWW list = new WWW(mInternalWWWDir + "list.txt");
        // Blocks the calling thread until the WWW read finishes or reports an error.
        while (!list.isDone && string.IsNullOrEmpty(list.error)) {
            ;
        }

        if (!string.IsNullOrEmpty(list.error)) {
            Debug.Log(list.error);
        }

        if (list.isDone) {
            using (StringReader reader = new StringReader(list.text)) {
                while (true) {
                    // ReadEntry returns null both at the end of the text and for a malformed line,
                    // so reading stops at the first bad line.
                    BundleInfo entry = ReadEntry(reader.ReadLine());
                    if (entry == null) {
                        break;
                    }

                    Debug.Log("read internal bundle " + entry.mPath + ", " + entry.mVersion);

                    ABProxy proxy = new ABProxy(entry, true);
                    // Add throws if the internal list names the same path twice.
                    mProxies.Add(entry.mPath, proxy);
                }
            }
        }
    }

    private static void StartupExternal() {
        if (!File.Exists(mExternalDir + "list.txt")) {
            return;
        }

        using (StreamReader reader = new StreamReader(mExternalDir + "list.txt")) {
            while (true) {
                BundleInfo entry = ReadEntry(reader.ReadLine());
                if (entry == null) {
                    break;
                }

                bool valid = false;

                ABProxy proxy;
                if (mProxies.TryGetValue(entry.mPath, out proxy)) { // choose internal bundle or external one
                    // The external copy replaces the internal one only when its version is
                    // strictly greater and its file exists. Example: internal version 3 with
                    // external version 5 selects the external proxy, while equal versions keep the
                    // internal one.
                    if (proxy.mInfo.mVersion >= entry.mVersion) {
                        valid = true; // use internal
                    }
                }

                if (!valid && File.Exists(mExternalDir + entry.mPath)) {
                    ABProxy proxyExt = new ABProxy(entry, false);
                    mProxies[entry.mPath] = proxyExt;
                }
            }
        }
    }

    public static BundleInfo ReadEntry(string line) {
        if (string.IsNullOrEmpty(line)) {
            return null;
        }

        string[] items = line.Split(mSeparator, StringSplitOptions.RemoveEmptyEntries);
        // Expected line format is path, version, size and hash; fields beyond the fourth are
        // ignored, and a line with fewer fields yields null.
        if (items.Length >= 4) {
            BundleInfo entry = new BundleInfo();
            entry.mPath = items[0];

            if (!int.TryParse(items[1], out entry.mVersion)) {
                return null;
            }

            if (!ulong.TryParse(items[2], out entry.mSize)) {
                return null;
            }

            entry.mHash = Hash128.Parse(items[3]);

            return entry;
        }

        return null;
    }

    // misc

    private class Downloader {
        public Downloader(BundleInfo info) {
            mInfo = info;
        }

        public BundleInfo mInfo;
        public bool mFinished;
        /// <summary>
        /// Null both before the download starts and after it has been saved and disposed; mFinished
        /// tells those two states apart.
        /// </summary>
        public UnityWebRequest mRequest;
    }

    public static VersionStatus versionStatus {
        get { return mVersionStatus; }
    }

    public static DownloadInfo downloadInfo {
        get { return mDownloadInfo; }
    }

    /// <summary>
    /// Coroutine body: the caller must enumerate it, typically through StartCoroutine, for the
    /// request to be polled each frame.
    /// </summary>
    public static IEnumerable CheckVersion() {
        if (mDontCheckVersion) {
            Debug.Log("didn't check assetbundle version");
            mVersionStatus = VersionStatus.Ready;

            yield break;
        }

        mDownloaders.Clear();

        mVersionStatus = VersionStatus.Checking;

        UnityWebRequest versionRequest = UnityWebRequest.Get(mHost + "list.txt");
        versionRequest.Send();

        {
            float timer = 0.0f;
            while (!versionRequest.isDone) {
                timer += Time.unscaledDeltaTime;

                // The ten-second limit counts unscaled time only while the request is still
                // running, so a pause in frame updates also stalls the timeout.
                if (timer > 10.0f) {
                    mVersionStatus = VersionStatus.Failed;
                    break;
                }
                yield return 0;
            }
        }

        if (mVersionStatus != VersionStatus.Failed) {
            using (StringReader reader = new StringReader(versionRequest.downloadHandler.text)) {
                while (true) {
                    BundleInfo entry = ReadEntry(reader.ReadLine());
                    if (entry == null) {
                        break;
                    }

                    bool needDownload = true;

                    // compare with the local bundle version
                    {
                        ABProxy proxy = null;
                        if (mProxies.TryGetValue(entry.mPath, out proxy)) {
                            // Any version difference, older or newer, triggers a download, and so
                            // does a bundle that is not known locally.
                            needDownload = (proxy.mInfo.mVersion != entry.mVersion);
                        }
                    }

                    // Entries whose resolved path would fall outside the persistent data directory
                    // are not queued.
                    if (needDownload && Path.GetFullPath(mExternalDir + entry.mPath).StartsWith(Path.GetFullPath(mExternalDir))) {
                        Downloader downloader = new Downloader(entry);
                        downloader.mFinished = false;
                        mDownloaders.Add(downloader);
                    }
                }
            }

            mDownloadInfo.mNumFiles = mDownloaders.Count;
            mDownloadInfo.mTotalSize = 0;
            mDownloadInfo.mFinished = false;
            mDownloadInfo.mTotalDownloaded = 0;

            foreach (Downloader downloader in mDownloaders) {
                // mTotalSize is the sum of listed sizes; TickDownload's mTotalDownloaded grows
                // toward it to give progress.
                mDownloadInfo.mTotalSize += downloader.mInfo.mSize;
            }
        }
    }

    /// <summary>
    /// Call repeatedly after CheckVersion. It works on one downloader per call in list order: it
    /// starts the first unfinished one or polls it, then stops. Example: sizes 100 and 200 with the
    /// first saved and 50 bytes of the second received gives mTotalDownloaded 150.
    /// </summary>
    public static bool TickDownload() {
        ulong downloaded = 0;
        bool finished = true;
        foreach (Downloader downloader in mDownloaders) {
            if (downloader.mFinished) {
                downloaded += downloader.mInfo.mSize;
                continue;
            }

            if (downloader.mRequest == null) {
                Debug.Log("Start downloading " + mHost + downloader.mInfo.mPath);
                downloader.mRequest = UnityWebRequest.Get(mHost + downloader.mInfo.mPath);
                downloader.mRequest.Send();
            }
            else {
                downloaded += downloader.mRequest.downloadedBytes;
                finished = false;

                if (downloader.mRequest.isError) {
                    mVersionStatus = VersionStatus.Failed;
                }
                else if (downloader.mRequest.isDone) {
                    SaveFile(Application.persistentDataPath + "/" + downloader.mInfo.mPath, downloader.mRequest.downloadHandler.data);

                    downloader.mRequest.Dispose();
                    downloader.mRequest = null;
                    downloader.mFinished = true;
                }
            }

            // Reached only for an unfinished downloader, so mFinished becomes true only on a call
            // where every downloader was already finished.
            finished = false;
            break;
        }

        mDownloadInfo.mTotalDownloaded = downloaded;
        mDownloadInfo.mFinished = finished;

        // False once any download has reported an error; the failed downloader is still polled on
        // later calls.
        return mVersionStatus != VersionStatus.Failed;
    }

    public static void FinishDownload() {
        // merge downloaded bundles and rewrite list file
        foreach (Downloader downloader in mDownloaders) {
            ABProxy proxy;
            if (mProxies.TryGetValue(downloader.mInfo.mPath, out proxy)) {
                // An updated bundle now loads from persistent data. The proxy's open bundle, if
                // any, is not reloaded here.
                proxy.mInfo = downloader.mInfo;
                proxy.mInternal = false;
            }
            else {
                proxy = new ABProxy(downloader.mInfo, false);
                mProxies.Add(downloader.mInfo.mPath, proxy);
            }
        }

        // Writes every proxy, internal ones included, in the format ReadEntry parses. On the next
        // StartUp, internal entries match at equal versions and stay internal, while downloaded
        // ones win because their versions differ.
        using (StreamWriter writer = new StreamWriter(Application.persistentDataPath + "/list.txt")) {
            foreach (KeyValuePair<string, ABProxy> kv in mProxies) {
                BundleInfo info = kv.Value.mInfo;
                writer.Write(info.mPath);
                writer.Write('\t');
                writer.Write(info.mVersion);
                writer.Write('\t');
                writer.Write(info.mSize);
                writer.Write('\t');
                writer.Write(info.mHash.ToString());
                writer.WriteLine();
            }
        }

        mVersionStatus = VersionStatus.Ready;
    }


    public class DownloadInfo {
        public int mNumFiles;
        public ulong mTotalDownloaded;
        public ulong mTotalSize;
        public bool mFinished;
    }


    private static void SaveFile(string path, byte[] bytes) {
        // Assumes '/' separators, as built by TickDownload, and writes the file after its parent
        // directories exist.
        string dir = path.Substring(0, path.LastIndexOf("/"));
        CreateDirectoryIfMissing(dir);

        File.WriteAllBytes(path, bytes);
    }

    /// <summary>
    /// Walks up the path recursively until it finds an existing directory or no '/' beyond the
    /// first character, then creates each missing level on the way back down.
    /// </summary>
    private static void CreateDirectoryIfMissing(string dir) {
        if (!Directory.Exists(dir)) {
            int lastPath = dir.LastIndexOf("/");
            if (lastPath > 0) {
                string parent = dir.Substring(0, lastPath);
                CreateDirectoryIfMissing(parent);
            }

            Directory.CreateDirectory(dir);
        }
    }

    public static AssetBinderSprite Bind(string path, string assetname, string spriteName, UISprite widget) {
        // Reuses a binder already on the widget's object if there is one, so repeated calls
        // reconfigure the same component.
        AssetBinderSprite binder = NGUITools.AddMissingComponent<AssetBinderSprite>(widget.gameObject);
        binder.Setup(path, assetname);
        binder.spriteName = spriteName;

        return binder;
    }

    public static AssetBinderTexture Bind(string path, string assetname, UITexture widget) {
        AssetBinderTexture binder = NGUITools.AddMissingComponent<AssetBinderTexture>(widget.gameObject);
        binder.Setup(path, assetname);

        return binder;
    }

    public static AssetBinderAudio Bind(string path, string assetname, AudioSource audio) {
        AssetBinderAudio binder = NGUITools.AddMissingComponent<AssetBinderAudio>(audio.gameObject);
        binder.Setup(path, assetname);

        return binder;
    }
}
