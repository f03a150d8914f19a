// Stand-in for the OneSignal push notification plug-in: keeps the handler; no notification
// arrives here.
using System;
using UnityEngine;

public class OSNotificationOpenedResult { }

public class OneSignal
{
    static Action<OSNotificationOpenedResult> _opened;

    public static OneSignal StartInit(string appId)
    {
        Debug.Log("[push] set up for " + appId);
        return new OneSignal();
    }

    public OneSignal HandleNotificationOpened(Action<OSNotificationOpenedResult> handler)
    {
        _opened = handler;
        return this;
    }

    public void EndInit() { }
}
