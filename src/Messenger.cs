using System;
using System.Collections.Generic;

/// <summary>
/// Global events by name. A listener's Callback type must match the broadcast's type arguments; a
/// broadcast with no listener does nothing.
/// </summary>
public static class Messenger
{
    static Dictionary<string, Delegate> mEventTable = new Dictionary<string, Delegate>();

    public static void AddListener(string eventType, Callback handler)
    {
        OnListenerAdding(eventType, handler);
    }

    public static void AddListener<T>(string eventType, Callback<T> handler)
    {
        OnListenerAdding(eventType, handler);
    }

    public static void AddListener<T, U>(string eventType, Callback<T, U> handler)
    {
        OnListenerAdding(eventType, handler);
    }

    static void OnListenerAdding(string eventType, Delegate handler)
    {
        Delegate d;
        mEventTable.TryGetValue(eventType, out d);
        // Combine throws when the handler's type differs from the listeners already added.
        mEventTable[eventType] = Delegate.Combine(d, handler);
    }

    public static void Broadcast(string eventType)
    {
        Delegate d;
        if (mEventTable.TryGetValue(eventType, out d))
        {
            ((Callback)d)();
        }
    }

    public static void Broadcast<T>(string eventType, T arg1)
    {
        Delegate d;
        if (mEventTable.TryGetValue(eventType, out d))
        {
            ((Callback<T>)d)(arg1);
        }
    }

    public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
    {
        Delegate d;
        if (mEventTable.TryGetValue(eventType, out d))
        {
            ((Callback<T, U>)d)(arg1, arg2);
        }
    }

    /// <summary>
    /// Drops every listener.
    /// </summary>
    public static void Cleanup()
    {
        mEventTable.Clear();
    }
}
