/*
 * Starts and tracks cached downloads of .unity3d files from the persistent-data folder, keyed by
 * name, on a host GameObject it creates for itself. Load starts a download, and progression and
 * complete report on all of them. Get hands out only finished downloads, and Sweep disposes
 * everything and destroys the host.
 */
using System.Collections.Generic;
using UnityEngine;

public class RemoteAssetTask : MonoBehaviour {
    public static RemoteAssetTask Create() {
        RemoteAssetTask task = (new GameObject("_remoteTask", typeof(RemoteAssetTask))).GetComponent<RemoteAssetTask>();
        return task;
    }

    /// <summary>
    /// Fraction of downloads finished, counted by file rather than by bytes. For example, 3 of 4
    /// done gives 0.75, and with none started it is 1.
    /// </summary>
    public float progression {
        get {
            int num = 0;
            int numTotal = 0;
            foreach (WWW www in mDownloaders.Values) {
                if (www.isDone) {
                    num += 1;
                }
                numTotal += 1;
            }

            if (numTotal > 0) {
                return (float)num / (float)numTotal;
            }

            return 1.0f;
        }
    }

    public bool complete {
        get {
            foreach (WWW www in mDownloaders.Values) {
                if (!www.isDone) {
                    return false;
                }
            }

            return true;
        }
    }

    public void Sweep() {
        foreach (WWW www in mDownloaders.Values) {
            www.Dispose();
        }
        mDownloaders.Clear();

        GameObject.Destroy(gameObject);
    }

    public WWW Get(string name) {
        WWW result = null;
        mDownloaders.TryGetValue(name, out result);

        if (result != null && result.isDone) {
            return result;
        }

        return null;
    }

    public void Load(string name) {
        string path = Path + name + ".unity3d";

        WWW download = WWW.LoadFromCacheOrDownload(path, 0);
        // Loading the same name twice throws, because Dictionary.Add rejects duplicate keys.
        mDownloaders.Add(name, download);
    }


    // private

    private static readonly string Path = "file:///" + Application.persistentDataPath + "/";

    private Dictionary<string, WWW> mDownloaders = new Dictionary<string, WWW>();
}
