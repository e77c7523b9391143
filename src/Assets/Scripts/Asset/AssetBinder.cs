/*
 * Base class for components that fill a widget from a bundled asset. Setup first clears the target
 * through OnBeginRequest, then queues the asset through ABM.Prepare, and Bind receives the asset
 * once it loads. Awake applies the default path and asset name when both are set.
 */
using UnityEngine;

public abstract class AssetBinder : MonoBehaviour {
    public string defaultPath;
    public string defaultAssetname;

    private void Awake() {
        Initialize();

        if (!string.IsNullOrEmpty(defaultPath) && !string.IsNullOrEmpty(defaultAssetname)) {
            Setup(defaultPath, defaultAssetname);
        }
    }

    public void Setup(string path, string assetname) {
        OnBeginRequest();
        ABM.Prepare(path, assetname, OnRequestFulfilled);
    }

    protected abstract void OnBeginRequest();

    protected abstract void Bind(Object asset);

    protected virtual void Initialize() {
    }

    // private

    private void OnRequestFulfilled(Object asset) {
        Bind(asset);
    }
}
