using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

// Game-wide access: settings (Resources/Settings/*.json) and the managers, which live on one
// DontDestroyOnLoad GameObject and are made on first use (the first scene reads them before any Init).
public static class G
{
    //---------------------------------------------------------------------------------------------------
    // Settings
    //---------------------------------------------------------------------------------------------------
    private static BuildSettings _buildSettings;
    private static AdsSettings _adsSettings;
    private static GameSettings _gameSettings;

    public static BuildSettings BuildSettings
    {
        get
        {
            if (_buildSettings == null)
            {
                _buildSettings = LoadSettings<BuildSettings>("Settings/BuildSettings");
            }
            return _buildSettings;
        }
    }

    public static AdsSettings AdsSettings
    {
        get
        {
            if (_adsSettings == null)
            {
                _adsSettings = LoadSettings<AdsSettings>("Settings/AdsSettings");
            }
            return _adsSettings;
        }
    }

    public static GameSettings GameSettings
    {
        get
        {
            if (_gameSettings == null)
            {
                _gameSettings = LoadSettings<GameSettings>("Settings/GameSettings");
            }
            return _gameSettings;
        }
    }

    //---------------------------------------------------------------------------------------------------
    // Managers
    //---------------------------------------------------------------------------------------------------
    private static GameObject _root;
    private static EventSystem _eventSystem;
    private static ApplicationObject _app;
    private static AndroidNativeObject _androidNativeObject;
    private static ResourceManager _resourceManager;
    private static AdsManager _ads;
    private static StoreManager _store;
    private static PlatformManager _platform;
    private static TapjoyManager _tapjoyManager;
    private static AppsFlyerManager _appsFlyerManager;
    private static NetManager _net;

    public static EventSystem EventSystem
    {
        get { return GetManager(ref _eventSystem); }
    }

    public static ApplicationObject App
    {
        get { return GetManager(ref _app); }
    }

    public static AndroidNativeObject AndroidNativeObject
    {
        get { return GetManager(ref _androidNativeObject); }
    }

    public static ResourceManager ResourceManager
    {
        get { return GetManager(ref _resourceManager); }
    }

    public static AdsManager Ads
    {
        get
        {
            if (_ads == null)
            {
                GetManager(ref _ads).Init();
            }
            return _ads;
        }
    }

    public static StoreManager Store
    {
        get
        {
            if (_store == null)
            {
                GetManager(ref _store).Init();
            }
            return _store;
        }
    }

    public static PlatformManager Platform
    {
        get { return GetManager(ref _platform); }
    }

    public static TapjoyManager TapjoyManager
    {
        get { return GetManager(ref _tapjoyManager); }
    }

    public static NetManager Net
    {
        get { return GetManager(ref _net); }
    }

    //---------------------------------------------------------------------------------------------------
    // 게임실행준비: may run on every lobby start
    //---------------------------------------------------------------------------------------------------
    public static void Init()
    {
        var buildSettings = BuildSettings;
        var adsSettings = AdsSettings;
        var gameSettings = GameSettings;

        var eventSystem = EventSystem;
        var app = App;
        var androidNativeObject = AndroidNativeObject;
        var resourceManager = ResourceManager;
        var ads = Ads;
        var store = Store;
        var platform = Platform;
        if (BuildSettings.IsTapjoyEnabled == true)
        {
            var tapjoyManager = TapjoyManager;
        }
        if (_appsFlyerManager == null)
        {
            GetManager(ref _appsFlyerManager).Init();
        }
        var net = Net;
    }

    public static void ShowNativeDialog(string title, string text)
    {
        NPBinding.UI.ShowAlertDialogWithMultipleButtons(title, text, new string[] { "OK" }, null);
    }

    //---------------------------------------------------------------------------------------------------
    private static T LoadSettings<T>(string path) where T : new()
    {
        var asset = Resources.Load<TextAsset>(path);
        if (asset == null)
        {
            Debug.LogError("Settings not found: " + path);
            return new T();
        }

        var json = Encoding.UTF8.GetString(asset.bytes).TrimStart('\uFEFF');
        return JsonConvert.DeserializeObject<T>(json, new StringEnumConverter());
    }

    private static T GetManager<T>(ref T manager) where T : Component
    {
        if (manager == null)
        {
            if (_root == null)
            {
                _root = new GameObject("G");
                Object.DontDestroyOnLoad(_root);
            }

            manager = _root.GetComponent<T>();
            if (manager == null)
            {
                manager = _root.AddComponent<T>();
            }
        }
        return manager;
    }
}
