/*
 * Shows a crown popup that closes itself once the assigned clip's length has passed, timed by a
 * coroutine started in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIGetCrown : UIFloatDialog {

    public AnimationClip ani;

    void Start()
    {
        StartCoroutine(DoWaitFor(ani.length, delegate
        {
            Close(true);
        }));
    }

    public IEnumerator DoWaitFor(float time, Callback cb)
    {
        yield return new WaitForSeconds(time);

        if (cb != null) cb();
    }
}
