using System.Collections;
using System.Collections.Generic;

using JetBrains.Annotations;

using UnityEngine;
using System;

public class ApplicationObject : MonoBehaviour
{
    private static readonly Queue<Action> ExecuteOnMainThreadQueue = new Queue<Action>();
    private object _lock;
    private bool _lastConnectState;
    private float _lastNetworkReachabilityCheckTime;


    public NetworkReachability LastNetworkReachability { get; private set; }

    void OnEnable()
    {
        _lock = new object();
    }

    void OnDisable()
    {
    }

    void Awake()
    {
#if UNITY_EDITOR
        return;
#endif
        CheckUnityCrash();
        CheckAvailiableErrorLogs();

        LastNetworkReachability = Application.internetReachability;
        _lastConnectState = false;
    }

    void OnFinishedRemoteNotificationRegistration(string deviceToken, string error)
    {
        if (error == null)
        {
        }
        else
        {
            Debug.LogError("RegisterForRemoteNotifications Failed: " + error);
            StartCoroutine(ProcessRetryGetPushToken());
        }
    }

    [UsedImplicitly]
    private IEnumerator ProcessRetryGetPushToken()
    {
        yield return new WaitForUnscaledSeconds(20f);

        NPBinding.NotificationService.RegisterForRemoteNotifications();
    }

    public void ExecuteOnMainThread(Action action)
    {
        ExecuteOnMainThreadQueue.Enqueue(action);
    }

    void Update()
    {
        while (ExecuteOnMainThreadQueue.Count > 0)
        {
            var queuedAction = ExecuteOnMainThreadQueue.Dequeue();
            queuedAction();
        }

        bool bConnect = Net_ST.I.IsConnect();
        if (_lastConnectState != bConnect)
        {
            var curNetworkState = Application.internetReachability;
            if (LastNetworkReachability != curNetworkState)
            {
                G.EventSystem.Trigger(new OnInternetReachabilityChanged { State = curNetworkState });
                LastNetworkReachability = curNetworkState;
            }

            _lastConnectState = bConnect;
        }
    }

    public int GetErrorLogCount()
    {
        var countString = Net_ST.I.LOADTEXT("AppErrorLogCount", "0");

        int count;
        if (int.TryParse(countString, out count) == true)
        {
            return count;
        }
        else
        {
            return 0;
        }
    }

    public string GetLastErrorLog()
    {
        var lastErrorIndex = GetErrorLogCount() - 1;
        var errorLog = Net_ST.I.LOADTEXT(string.Format("AppErrorLog_{0}", lastErrorIndex), string.Empty);

        if (string.IsNullOrEmpty(errorLog) == true)
        {
            return string.Empty;
        }

        return errorLog;
    }

    public void RemoveLastErrorLog()
    {
        var lastErrorIndex = GetErrorLogCount() - 1;
        if (lastErrorIndex <= 0)
        {
            // 0번 인덱스? 연결안됨
            return;
        }

        var lastKey = string.Format("AppErrorLog_{0}", lastErrorIndex);
        Net_ST.I.SAVETEXT(lastKey, string.Empty);
        Net_ST.I.SAVETEXT("AppErrorLogCount", lastErrorIndex.ToString());
    }

    public void SaveErrorLog(string errorLog)
    {
        var index = GetErrorLogCount();
        var key = string.Format("AppErrorLog_{0}", index);
        Net_ST.I.SAVETEXT(key, errorLog);
        Net_ST.I.SAVETEXT("AppErrorLogCount", (index + 1).ToString());
    }

    private void CheckUnityCrash()
    {
        var lastReport = CrashReport.lastReport;
        if (lastReport != null)
        {
            try
            {
                for (int i = CrashReport.reports.Length - 1; i >= 0; --i)
                {
                    CrashReport report = CrashReport.reports[i];
                    report.Remove();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }
    }

    private void CheckAvailiableErrorLogs()
    {
        try
        {
            // 에러로그 자동 보고 기능 제거
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    private void OnLogMessageReceivedThreaded(string logString, string stackTrace, LogType type)
    {
        lock (_lock)
        {
            // 디버그빌드 전용
            if (type == LogType.Exception || type == LogType.Error)
            {
                if (BuildSettings.Build == BuildType.Test)
                {
                    G.ShowNativeDialog("Error!", logString + " : " + stackTrace);
                }   
            }
        }
    }
}
