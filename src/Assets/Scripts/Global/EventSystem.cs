using System;
using System.Collections.Generic;
using UnityEngine;

// Typed events inside the game (ads, store, network state): listeners by event type.
public class EventSystem : MonoBehaviour
{
    private readonly Dictionary<Type, List<Delegate>> _listenerMap = new Dictionary<Type, List<Delegate>>();

    public void RegisterListener<T>(Action<T> listener)
    {
        List<Delegate> listeners;
        if (_listenerMap.TryGetValue(typeof(T), out listeners) == false)
        {
            listeners = new List<Delegate>();
            _listenerMap.Add(typeof(T), listeners);
        }
        listeners.Add(listener);
    }

    public void Trigger<T>(T e)
    {
        List<Delegate> listeners;
        if (_listenerMap.TryGetValue(typeof(T), out listeners) == false)
        {
            return;
        }

        // a listener may (un)register while we call
        foreach (var listener in listeners.ToArray())
        {
            ((Action<T>)listener)(e);
        }
    }

    // Removes every listener whose delegate target is owner.
    public void UnregisterListenerAll(object owner)
    {
        foreach (var listeners in _listenerMap.Values)
        {
            listeners.RemoveAll(p => ReferenceEquals(p.Target, owner));
        }
    }
}
