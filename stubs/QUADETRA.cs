// Stand-in for the maker's SDK (QUADETRA.*), which no registry serves: a small working
// replacement with only the members the game calls. The billing part (IAP) is not rebuilt: it
// answers unpaid unless a test's own call has set a product paid.
using System;
using System.Collections.Generic;
using UnityEngine;
using QUADETRA.QUADETRAExtendedPlayerPrefs;
using QUADETRA.QUADETRANative;
using QUADETRA.QUADETRAUtils;

namespace QUADETRA
{
    /// <summary>Ad placements.</summary>
    public enum POPs { L }
}

namespace QUADETRA.QUADETRAExtendedPlayerPrefs
{
    /// <summary>PlayerPrefs with bools kept as 0/1; Flush saves.</summary>
    public static class ExtendedPlayerPrefs
    {
        public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
        public static float GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }
        public static bool GetBool(string key, bool defaultValue) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; }
        public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
        public static void Flush() { PlayerPrefs.Save(); }
    }
}

namespace QUADETRA.QUADETRAObjectPooling
{
    /// <summary>Inactive copies of a prefab; a copy goes back by deactivating itself.</summary>
    public class Pool
    {
        readonly GameObject prefab;
        readonly Transform parent;
        readonly List<GameObject> copies = new List<GameObject>();

        public Pool(GameObject prefab, int count) : this(prefab, count, null) { }
        public Pool(GameObject prefab, Transform parent) : this(prefab, 0, parent) { }

        public Pool(GameObject prefab, int count, Transform parent)
        {
            this.prefab = prefab;
            this.parent = parent;
            for (int i = 0; i < count; i++) Add().SetActive(false);
        }

        /// <summary>Activates and returns the first inactive copy, making a new one when none is free.</summary>
        public GameObject Object
        {
            get
            {
                GameObject free = copies.Find(c => !c.activeSelf);
                if (free == null) return Add();
                free.SetActive(true);
                return free;
            }
        }

        GameObject Add()
        {
            GameObject copy = (GameObject)UnityEngine.Object.Instantiate(prefab);
            if (parent != null) copy.transform.SetParent(parent);
            copies.Add(copy);
            return copy;
        }
    }
}

namespace QUADETRA.QUADETRAUtils
{
    /// <summary>A MonoBehaviour found in the scene or made on its own object, kept across scenes.</summary>
    public class SingletonGO<T> where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = UnityEngine.Object.FindObjectOfType<T>();
                if (instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    instance = go.AddComponent<T>();
                }
                return instance;
            }
        }
    }

    /// <summary>A plain lazy singleton.</summary>
    public class SyncObject<T> where T : class, new()
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = new T();
                return instance;
            }
        }
    }

    public static class Utils
    {
        public static bool IsOnline { get { return Application.internetReachability != NetworkReachability.NotReachable; } }
    }
}

namespace QUADETRA.QUADETRANative
{
    /// <summary>No native UI here: keeps the open dialog for the host to show; the host's answer N calls onClose("N").</summary>
    public class DialogManager : MonoBehaviour
    {
        public string title, message;
        public string[] buttons;
        Action<string> onClose;

        public bool IsOpen { get { return onClose != null; } }

        public void Dialog(string title, string message, string yes, string no, Action<string> onClose)
        {
            this.title = title;
            this.message = message;
            buttons = no == null ? new[] { yes } : new[] { yes, no };
            this.onClose = onClose;
        }

        public void Answer(int button)
        {
            Action<string> close = onClose;
            onClose = null;
            close(button.ToString());
        }
    }
}

namespace QUADETRA.QUADETRACockpit
{
    /// <summary>The SDK's start-up: reports progress over a few frames, then that it is initialized.</summary>
    public class Cockpit : MonoBehaviour
    {
        public static event Action<int, string> OnProgress;
        public static event Action OnInitialized;

        int progress;

        static Cockpit()
        {
            Host.Resetting += () => { OnProgress = null; OnInitialized = null; };
        }

        public static Cockpit Instance { get { return SingletonGO<Cockpit>.Instance; } }

        public static bool AdsFree { get { return ExtendedPlayerPrefs.GetBool("AdsFree", false); } }

        public static void AdsFreeAcquired()
        {
            ExtendedPlayerPrefs.SetBool("AdsFree", true);
            ExtendedPlayerPrefs.Flush();
        }

        public static void WillLeaveForActions() { }

        public static void ShowNoConnectivityDialog(Action onClose)
        {
            SingletonGO<DialogManager>.Instance.Dialog("No connection", "Please check your internet connection.", "OK", null, result =>
            {
                if (onClose != null) onClose();
            });
        }

        void Update()
        {
            if (progress >= 100 || Time.frameCount % 6 != 0) return;
            progress += 20;
            if (OnProgress != null) OnProgress(progress, "step " + progress / 20);
            if (progress >= 100 && OnInitialized != null) OnInitialized();
        }
    }
}

namespace QUADETRA.POAIAP
{
    public enum IAPProductEnum { RemoveAds, DiamondDoubler, Revenant, ImRich, UnlockAll, SkullPack }

    /// <summary>The billing service is not rebuilt: every purchase answers unpaid and a restore
    /// finds nothing, unless a test's own call has set a product paid.</summary>
    public static class IAP
    {
        static readonly HashSet<IAPProductEnum> paid = new HashSet<IAPProductEnum>();

        static IAP()
        {
            Host.Resetting += () => paid.Clear();
        }

        internal static void SetPaidForTest(IAPProductEnum product) { paid.Add(product); }

        public static void Purchase(IAPProductEnum product, Action<bool> callback) { callback(paid.Contains(product)); }

        /// <summary>Hands over the owned products that are not consumed (skull packs are).</summary>
        public static void RestorePurchases(Action<List<IAPProductEnum>> callback)
        {
            List<IAPProductEnum> owned = new List<IAPProductEnum>(paid);
            owned.Remove(IAPProductEnum.SkullPack);
            callback(owned);
        }
    }
}
