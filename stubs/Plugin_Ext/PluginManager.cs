// Stand-in for the phone plug-in manager: ads and alerts are logged, billing answers unpaid, sharing is logged, the album is a folder.
using System;
using System.IO;
using UnityEngine;

namespace Plugin_Ext
{
    public enum AdType
    {
        kADTypeVideo
    }

    public enum SkuType
    {
        NonConsumable
    }

    public class PluginManager : MonoBehaviour, IPermissionInterface
    {
        static PluginManager instance;

        public static PluginManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("PluginManager");
                    instance = go.AddComponent<PluginManager>();
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        public readonly AdsPlugin adsPlugin = new AdsPlugin();
        public readonly InternalSDK internalSDk = new InternalSDK();
        SharePlugin share;
        public SharePlugin sharePlugin { get { return share ?? (share = new SharePlugin(this)); } }

        public Action<AdType> OnAdsShowHandler;
        public Action<AdType> OnAdsRemoveHandler;
        public Action<string> OnPurchaseSuccessEvent;
        public Action<string[]> OnRestoreQuerySuccessEvent;
        public Action<string> OnRestoreSuccessEvent;
        public Action OnStartIapEvent;
        public Action OnEndIapEvent;
        public Action OnImageSaveSuccessed;
        public Action OnImageSaveFailed;
        public Action<bool, string> OnPermissionAction;
        public bool IsAdRemovedByIAP;

        public void AddNetworkCheckCallBack(Action<string> callback)
        {
            if (callback != null)
            {
                callback(Application.internetReachability.ToString());
            }
        }

        // The store answers unpaid: a purchase only opens and closes the request.
        public void PurchaseById(string id, SkuType type)
        {
            if (OnStartIapEvent != null)
            {
                OnStartIapEvent();
            }
            Debug.Log("Purchase " + id + " (" + type + "): not paid");
            if (OnEndIapEvent != null)
            {
                OnEndIapEvent();
            }
        }

        public void RestoreAllPurchases()
        {
            if (OnRestoreQuerySuccessEvent != null)
            {
                OnRestoreQuerySuccessEvent(new string[0]);
            }
        }

        public void RequestPermission()
        {
            RuntimePermissionScript.getInstance().requestRuntimePermissions(1, 4L);
        }

        public void onPermissionGranted(string requestCode)
        {
            if (OnPermissionAction != null)
            {
                OnPermissionAction(true, requestCode);
            }
        }

        public void onPermissionDenied(string requestCode)
        {
            if (OnPermissionAction != null)
            {
                OnPermissionAction(false, requestCode);
            }
        }

        public void QuitGame()
        {
            Application.Quit();
        }

        public class AdsPlugin
        {
            public void ShowAd(int id)
            {
                Debug.Log("ShowAd " + id);
            }

            public void SetPosition(int id, int position)
            {
                Debug.Log("SetPosition " + id + " " + position);
            }
        }

        public class InternalSDK
        {
            public void popAlertDialog(string message)
            {
                Debug.Log("Alert: " + message);
            }
        }

        public class SharePlugin
        {
            readonly PluginManager owner;

            public SharePlugin(PluginManager owner)
            {
                this.owner = owner;
            }

            public void ShareToFacebook(string message, string path)
            {
                Share("Facebook", message, path);
            }

            public void ShareToTwitter(string message, string path)
            {
                Share("Twitter", message, path);
            }

            public void ShareToEmail(string subject, string message, string path)
            {
                Share("Email", subject + ": " + message, path);
            }

            public void ShareToInstagram(string message, byte[] bytes)
            {
                Debug.Log("Share to Instagram: \"" + message + "\", " + (bytes == null ? 0 : bytes.Length) + " bytes");
            }

            static void Share(string service, string message, string path)
            {
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("No file to share", path);
                }
                Debug.Log("Share to " + service + ": \"" + message + "\", " + path);
            }

            // The album is a folder under persistentDataPath; each photo gets a new name.
            public void SaveImage(string album, byte[] bytes, int length)
            {
                try
                {
                    string folder = Path.Combine(Application.persistentDataPath, album);
                    Directory.CreateDirectory(folder);
                    File.WriteAllBytes(Path.Combine(folder, Guid.NewGuid().ToString("N") + ".jpg"), new ReadOnlySpan<byte>(bytes, 0, length));
                }
                catch (Exception e)
                {
                    Debug.Log("SaveImage failed: " + e.Message);
                    if (owner.OnImageSaveFailed != null)
                    {
                        owner.OnImageSaveFailed();
                    }
                    return;
                }
                if (owner.OnImageSaveSuccessed != null)
                {
                    owner.OnImageSaveSuccessed();
                }
            }
        }
    }
}
