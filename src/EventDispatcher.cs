using System;
using System.Collections.Generic;

// Named game events: listeners registered under a name get each event dispatched with it.
public class EventDispatcher
{
    private static EventDispatcher sInstance;

    public static EventDispatcher Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new EventDispatcher();
            }
            return sInstance;
        }
    }

    private Dictionary<string, Action<EventBase>> _listeners = new Dictionary<string, Action<EventBase>>();

    public void RegistEventListener(string eventName, Action<EventBase> listener)
    {
        Action<EventBase> listeners;
        _listeners.TryGetValue(eventName, out listeners);
        _listeners[eventName] = listeners + listener;
    }

    public void RemoveEventListener(string eventName, Action<EventBase> listener)
    {
        Action<EventBase> listeners;
        if (_listeners.TryGetValue(eventName, out listeners))
        {
            _listeners[eventName] = listeners - listener;
        }
    }

    public void RemoveAllEventListener()
    {
        _listeners.Clear();
    }

    public void DispatchEvent(string eventName, object eventValue = null)
    {
        Action<EventBase> listeners;
        if (_listeners.TryGetValue(eventName, out listeners) && listeners != null)
        {
            listeners(new EventBase(eventName, eventValue));
        }
    }
}
