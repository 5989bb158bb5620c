using UnityEngine;

// Sent by ApplicationObject when the connection state changes.
public class OnInternetReachabilityChanged
{
    public NetworkReachability State;
}
