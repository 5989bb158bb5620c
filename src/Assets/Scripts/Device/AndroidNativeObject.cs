/*
 * Asks an Android native class for the install referrer and waits for the answer, which arrives by
 * name on ReceiveInstallReferrerString. The coroutine adds a handler, makes the native call on the
 * main thread, and yields each frame until the handler has stored the string. It then passes the
 * string to callbackAction.
 */
using System;
using System.Collections;

using UnityEngine;

public class AndroidNativeObject : MonoBehaviour
{
    private Action<string> _onReceiveInstallReferrerAction;

    public IEnumerator ProcessRequestInstallReferrerString(Action<string> callbackAction = null)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            var isRequestEnd = false;
            var referrerString = string.Empty;

            _onReceiveInstallReferrerAction += p =>
            {
                isRequestEnd = true;
                referrerString = p;
            };

            G.App.ExecuteOnMainThread(() => 
            {
                using (var jc = new AndroidJavaClass("com.pelnono.skeleton.androidnativelibrary.InstallReferrerReceiver"))
                {
                    using (var pc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        var curActivity = pc.GetStatic<AndroidJavaObject>("currentActivity");
                        jc.CallStatic("setContext", curActivity);
                        // The native side gets this object's name and the receiving method's name
                        // so it can call back.
                        jc.CallStatic("getReferrerString", gameObject.name, "ReceiveInstallReferrerString");
                    }
                }
            });

            while (isRequestEnd == false)
            {
                yield return null;
            }

            if (callbackAction != null)
            {
                callbackAction(referrerString);
            }
        }
        else if (callbackAction != null)
        {
            // On any platform other than Android, the callback gets null at once.
            callbackAction(null);
        }
    }

    public void ReceiveInstallReferrerString(string referrerString)
    {
        if (_onReceiveInstallReferrerAction != null)
        {
            _onReceiveInstallReferrerAction(referrerString);
            // The handlers are cleared after one delivery, so they never fire for a later request.
            _onReceiveInstallReferrerAction = null;
        }
    }
}
