/*
 * Keeps the first instance as a singleton and destroys the objects of later copies. Every Awake,
 * including a copy's, then cancels all pending local notifications.
 */
using UnityEngine;
using System;

public class NotificationManager : MonoBehaviour
{
    private static NotificationManager _instance;

    private Action OnNotify;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        Init();
    }

    public static NotificationManager GetInstance()
    {
        return _instance;
    }

    public void Init()
    {
        LocalNotification.CancelAllNotifications();
    }
}
