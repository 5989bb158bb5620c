using System;
using System.Collections;
using UnityEngine;

// G.Net: one server call as a coroutine (send with a fresh sender, wait for its reply).
public class NetManager : MonoBehaviour
{
    public IEnumerator ProcessCall(Action<MonoBehaviour_Event> sendAction, Action<Net_ST.QueueObj> completeAction = null)
    {
        Net_ST.QueueObj _result = new Net_ST.QueueObj();
        ScriptNet _sender = new ScriptNet();

        sendAction(_sender);
        yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));

        if (completeAction != null) completeAction(_result);
    }
}
