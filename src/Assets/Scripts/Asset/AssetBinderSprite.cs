/*
 * Binds an atlas prefab to the sibling UISprite and applies a sprite name. Initialize runs in
 * Awake before any request, while mWidget is still null, so the name is only stored at that point.
 * Refresh applies the name once the atlas is bound, or right away when the name is set later. The
 * loaded asset must be a GameObject that carries a UIAtlas.
 */
using UnityEngine;

public class AssetBinderSprite : AssetBinder {
    public string defaultSpritename;
    public bool pixelPerfect;

    public string spriteName {
        set {
            mSpriteName = value;
            if (mWidget != null) {
                Refresh();
            }
        }
    }

    protected override void Initialize() {
        if (!string.IsNullOrEmpty(defaultSpritename)) {
            spriteName = defaultSpritename;
        }
    }

    protected override void OnBeginRequest() {
        mWidget = GetComponent<UISprite>();
        mWidget.atlas = null;
    }

    protected override void Bind(Object asset) {
        mWidget.atlas = (asset as GameObject).GetComponent<UIAtlas>();
        Refresh();
    }

    // private

    private UISprite mWidget;
    private string mSpriteName;

    private void Refresh() {
        mWidget.spriteName = mSpriteName;

        if (pixelPerfect) {
            mWidget.MakePixelPerfect();
        }
    }
}
