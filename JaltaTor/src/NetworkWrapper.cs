/*
 * Base for looking up asset bundle addresses; subclasses override GetAssetBundleUrl and hand the
 * result to the callback as an AssetBundleUrlCallback.
 */
using UnityEngine;

public class NetworkWrapper : MonoBehaviour
{
    public class AssetBundleUrlCallback
    {
        private string _url;
        private bool _hasErrors;
        private string _error;

        public AssetBundleUrlCallback(string url, bool hasErrors, string error)
        {
            this._url = url;
            this._hasErrors = hasErrors;
            this._error = error;
        }

        public string Url { get { return _url; } }
        public bool HasErrors { get { return _hasErrors; } }
        public string Error { get { return _error; } }
    }

    /// <summary>
    /// This base version does nothing, so the callback is never invoked.
    /// </summary>
    public virtual void GetAssetBundleUrl(string bundleName, string platform, System.Action<AssetBundleUrlCallback> callback)
    {
    }
}
