/*
 * Binds a Texture2D asset to the sibling UITexture. The texture is cleared while loading, and the
 * widget is optionally made pixel-perfect once the texture is bound.
 */
using UnityEngine;

public class AssetBinderTexture : AssetBinder {
    public bool pixelPerfect;

    protected override void OnBeginRequest() {
        mWidget = GetComponent<UITexture>();
        mWidget.mainTexture = null;
    }

    protected override void Bind(Object asset) {
        mWidget.mainTexture = asset as Texture2D;
        Refresh();
    }

    // private

    private UITexture mWidget;

    private void Refresh() {
        if (pixelPerfect) {
            mWidget.MakePixelPerfect();
        }
    }
}
