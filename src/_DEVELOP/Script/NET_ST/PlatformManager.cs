/*
 * Creates the Facebook and game services in Awake, initializes each one and indexes it by the
 * service type it reports. Services that also implement IAuthBase go into a second map, and every
 * auth call looks up that map by ServiceType. The sign-in coroutines share one _isLoginProcessing
 * flag, so only one ProcessAuth runs at a time while the others wait a frame at a time. Pause
 * events go to every registered service.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlatformManager : MonoBehaviour
{
    public GameService GameService { get; private set; }
    public FacebookService Facebook { get; private set; }
    public GameSupportBase Game { get; private set; }
    public ServiceType GameType { get; private set; }
    /// <summary>
    /// Set to "google" in Awake, and nothing here changes it.
    /// </summary>
    public string StoreType { get; private set; }

    /// <summary>
    /// Set while a sign-in runs, so that ProcessAuth and ProcessCheckLogin wait instead of
    /// overlapping.
    /// </summary>
    private bool _isLoginProcessing;

    /// <summary>
    /// Holds every service from AddPlatformService, keyed by its reported type; only pause
    /// forwarding walks it.
    /// </summary>
    private Dictionary<ServiceType, IPlatformService> _serviceMap = new Dictionary<ServiceType, IPlatformService>();
    /// <summary>
    /// Holds the subset of _serviceMap whose services implement IAuthBase.
    /// </summary>
    private Dictionary<ServiceType, IAuthBase> _authMap = new Dictionary<ServiceType, IAuthBase>();

    private void Awake()
    {
        // Each add runs Init before registering. Game.Load runs only after both services are
        // registered.
        Facebook = AddPlatformService<FacebookService>();
        GameService = AddPlatformService<GameService>();

        // Game and GameService are the same object, exposed as two types.
        Game = GameService;

        GameType = GameService.GetServiceType();
        StoreType = "google";


        Game.Load();
    }

    /// <summary>
    /// Dictionary.Add throws if two services report the same type, so each ServiceType can be
    /// registered only once.
    /// </summary>
    private T AddPlatformService<T>() where T : IPlatformService, new()
    {
        var service = new T();
        service.Init();
        _serviceMap.Add(service.GetServiceType(), service);

        if (service is IAuthBase)
            _authMap.Add(service.GetServiceType(), service as IAuthBase);

        return service;
    }

    /// <summary>
    /// Returns false for a type with no auth service. GetId, ProcessGetSocialInfo and LogoutAuth
    /// index the map directly, so they throw KeyNotFoundException for such a type.
    /// </summary>
    public bool IsAuth(ServiceType serviceType)
    {
        return _authMap.ContainsKey(serviceType) && _authMap[serviceType].IsAuth();
    }

    public string GetId(ServiceType serviceType)
    {
        return _authMap[serviceType].GetId();
    }

    /// <summary>
    /// Waits frame by frame while another sign-in runs, then holds the flag for the whole auth
    /// coroutine. Checking the flag and setting it happen in the same coroutine step, so two
    /// waiters cannot both get through.
    /// </summary>
    public IEnumerator ProcessAuth(ServiceType serviceType, AuthResult authResult)
    {
        while (_isLoginProcessing)
        {
            yield return null;
        }
        _isLoginProcessing = true;

        IAuthBase auth; // a service this phone lacks (Game Center on Android): sign-in fails
        if (_authMap.TryGetValue(serviceType, out auth))
            yield return StartCoroutine(auth.ProcessAuth(authResult));

        _isLoginProcessing = false;
    }

    public IEnumerator ProcessGetSocialInfo(ServiceType serviceType, SocialInfo socialInfo)
    {
        var auth = _authMap[serviceType];

        yield return StartCoroutine(auth.ProcessGetSocialInfo(socialInfo));
    }

    public void LogoutAuth(ServiceType serviceType)
    {
        _authMap[serviceType].LogoutAuth();
    }

    /// <summary>
    /// Reports the current auth state at once and never starts a sign-in, unlike CheckLogin.
    /// </summary>
    public void CheckSubmit(ServiceType serviceType, System.Action<bool> resultAction)
    {
        if (resultAction != null)
            resultAction(IsAuth(serviceType));
    }

    public void CheckLogin(ServiceType serviceType, System.Action<bool> resultAction)
    {
        StartCoroutine(ProcessCheckLogin(serviceType, resultAction));
    }

    /// <summary>
    /// Reports true if already signed in. Otherwise it runs ProcessAuth with a fresh AuthResult and
    /// reports its IsSuccess. The first wait makes the auth check run only after any login in
    /// progress has ended.
    /// </summary>
    public IEnumerator ProcessCheckLogin(ServiceType serviceType, System.Action<bool> resultAction)
    {
        while (_isLoginProcessing)
        {
            yield return null;
        }

        if (G.Platform.IsAuth(serviceType))
        {
            if (resultAction != null)
            {
                resultAction(true);
            }
        }
        else
        {
            var authResult = new AuthResult();
            yield return StartCoroutine(ProcessAuth(serviceType, authResult));

            if (resultAction != null)
            {
                resultAction(authResult.IsSuccess);
            }
        }
    }

    /// <summary>
    /// Forwards pause and resume to every registered service, whether or not it handles auth.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        foreach (var service in _serviceMap)
        {
            service.Value.OnApplicationPause(pauseStatus);
        }
    }
}
