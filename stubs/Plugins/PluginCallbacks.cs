// Stand-in helper for the plug-ins (Facebook, Audience Network): a component that answers their
// calls on the next frame, as the SDKs answer from their native side.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginCallbacks : MonoBehaviour
{
    private readonly Queue<Action> mQueue = new Queue<Action>();

    public void Later(Action answer)
    {
        mQueue.Enqueue(answer);
    }

    /// <summary>Runs what was queued before this frame; answers queued by them wait a frame.</summary>
    void Update()
    {
        for (int n = mQueue.Count; n > 0; n--)
        {
            mQueue.Dequeue()();
        }
    }
}
