/*
 * Network wrapper whose bundle lookup appends the bundle name to a fixed base address, ignores the
 * platform argument and reports success straight away.
 */
using UnityEngine;

public class BelsaTecWrapper : NetworkWrapper
{
    // Prepare the url depending on bundle name.
    public override void GetAssetBundleUrl(string bundleName, string platform, System.Action<AssetBundleUrlCallback> callback)
    {
        AssetBundleUrlCallback assetBundleUrlCallback = new AssetBundleUrlCallback("http://cdn.studio.example/apps/rescue-squad/asset-bundles/" + bundleName, false, "");
        callback?.Invoke(assetBundleUrlCallback);
    }
}
