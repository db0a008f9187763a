/*
 * Base for every popup and screen. Create builds a dialog from a Resources prefab. Show activates
 * it and makes it UIControl's top dialog, then plays the "in" clip of each anims entry from first
 * to last before the after-show step. Close runs the mirror path, playing "out" clips from last to
 * first, showing a linked son or parent dialog, firing afterCloseCallback and deactivating. JumpTo
 * closes the same way but shows a target dialog instead. Each callback property fires once and is
 * then cleared, and float dialogs registered as float sons block DoClose and take the back key
 * ahead of their parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class UIDialog : XMGameObject
{

    /// <summary>
    /// Played by index, first to last on show and last to first on close; null entries are skipped.
    /// </summary>
    public Animation[] anims;

    /// <summary>
    /// Linked by SetSonDialog; DoAfterClose reads these to decide which dialog reappears.
    /// </summary>
    protected UIDialog parentDialog;
    protected UIDialog sonDialog;
    /// <summary>
    /// Set by DoJumpTo and consumed once by DoCloseToJump.
    /// </summary>
    protected Callback JumpToCallback;

    /// <summary>
    /// Cleared on each Show; while it holds any entry, DoClose does nothing.
    /// </summary>
    protected List<UIFloatDialog> floatSonDialog = new  List<UIFloatDialog>();
    /// <summary>
    /// Set by Close and reset by Show, so a second Close during the out animation returns early.
    /// </summary>
    private bool mClosing;
    // The frame whose back key press was taken, so that one press closes one dialog.
    private static int sBackKeyFrame = -1;

    public Callback beforeShowCallback { get; set; }
    public Callback afterShowCallback { get; set; }

    public Callback beforeCloseCallback { get; set; }
    public Callback afterCloseCallback { get; set; }
    public Callback afterJumpToCallback { get; set; }

    /// <summary>
    /// The prefab name falls back to the type name of T, loaded from Resources under "Prefabs/". A
    /// zero sizeDelta makes the rect equal its anchor area, so stretched anchors fill the parent.
    /// The result is the prefab's T component.
    /// </summary>
    public static T Create<T>(Transform parent, string prefabName = "")
    {
        string name = string.IsNullOrEmpty(prefabName) ? typeof(T).Name : prefabName;
        GameObject dialog = Instantiate(Resources.Load("Prefabs/" + name)) as GameObject;
        dialog.transform.SetParent(parent);
        dialog.transform.localPosition = Vector3.zero;
        dialog.transform.localScale = Vector3.one;
        dialog.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);

        return dialog.GetComponent<T>();
    }

    public bool GetDialogActiveSelf()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Links both directions. Show resets sonDialog to null, so this must be called after the
    /// dialog is shown.
    /// </summary>
    public void SetSonDialog(UIDialog son)
    {
        this.sonDialog = son;
        this.sonDialog.parentDialog = this;
    }
    /// <summary>
    /// Registers on both sides: the float dialog records this as its parent, and this dialog lists
    /// it.
    /// </summary>
    public virtual void SignInFloatSonDialog(UIFloatDialog floatson)
    {
        floatson.SignInFloatParentDialog(this);
         this.floatSonDialog.Add(floatson);
    }
    public virtual void SignOutFloatSonDialog(UIFloatDialog floatson)
    {

        if (floatSonDialog.Contains(floatson))
            floatSonDialog.Remove(floatson);
    }

    public  List<UIFloatDialog> GetFloatSonDialog()
    {
        return floatSonDialog;
    }
    public void ClearFloatSonDialog()
    {
        floatSonDialog.Clear();
    }




    public bool IsShow()
    {
        return gameObject.activeSelf;
    }

    public virtual void MakeRelationship()
    {
        UIControl.gUIControl.mCurrentTopDialog = this;
    }

    /// <summary>
    /// Order matters: activate, clear the closing flag and son links, become the top dialog, then
    /// start the before-show step. Each step coroutine calls its callback at once and its virtual
    /// hook a frame later.
    /// </summary>
    public virtual void Show(bool playAnim = true)
    {

        gameObject.SetActive(true);
        mClosing = false;
        sonDialog = null;
        floatSonDialog.Clear();
        MakeRelationship();
        StartCoroutine(DoBeforeShow());

        if (playAnim && anims != null && anims.Length > 0)
        {
            OneByOneShowAnim(0);
        }
        else
        {
            StartCoroutine(DoAfterShow());
        }

        // Broadcast after the show sequence starts, so listeners see an active object.
        Messenger.Broadcast<GameObject>("UIDialogShow", this.gameObject);

    }

    /// <summary>
    /// Plays the first non-null entry from currentIndex, and its coroutine continues with the next
    /// index. For example, anims [A, null, B] plays A, then skips null, plays B, and ends with
    /// DoAfterShow; [A, null] reaches the null last entry and ends there.
    /// </summary>
    public void OneByOneShowAnim(int currentIndex)
    {
        for (int i = currentIndex; i < anims.Length; i++)
        {
            if (anims[i] == null)
            {
                if (i == anims.Length - 1)
                {
                    StartCoroutine(DoAfterShow());
                }
                continue;
            }
            else
            {
                Animation anim = anims[i];
                int nextIndex = i+1;
                StartCoroutine(DoOneByOneShowAnim(anim, nextIndex));

                break;
            }
        }
    }

    private IEnumerator DoOneByOneShowAnim(Animation anim, int nextIndex)
    {
        float duration = 0f;
        // The first state whose name contains "in" anywhere is played. If none matches, duration
        // stays 0 and the chain moves on after the zero wait.
        foreach (AnimationState state in anim)
        {
            if (state.name.Contains("in"))
            {
                anim[state.name].time = 0f;
                anim[state.name].speed = 1f;
                duration = anim.GetClip(state.name).length;
                anim.Play(state.name);
                break;
            }
        }
        yield return new WaitForSeconds(duration);
        if (nextIndex < anims.Length)
        {
            OneByOneShowAnim(nextIndex);
        }

        else
        {
            StartCoroutine(DoAfterShow());
        }
    }

    protected IEnumerator DoBeforeShow()
    {
        // Cleared after calling, so each registration fires for one Show only.
        if (beforeShowCallback != null)
        {
            beforeShowCallback();
            beforeShowCallback = null;
        }
        yield return null;
        BeforeShow();
    }

    protected IEnumerator DoAfterShow()
    {
        if (afterShowCallback != null)
        {
            afterShowCallback();
            afterShowCallback = null;
        }
        yield return null;
        AfterShow();
    }

    protected virtual void BeforeShow() { }
    protected virtual void AfterShow() { }

    public virtual void Close(bool playAnim = true)
    {
        // Closing an inactive or already closing dialog is ignored, so the callbacks cannot fire
        // twice.
        if (!gameObject.activeSelf || mClosing)
            return;
        mClosing = true;

        // The before-close step runs at once, before any out animation.
        DoBeforeClose();

        if (playAnim && anims != null && anims.Length > 0)
        {
            // Close animations run in reverse, starting from the last entry.
            OneByOneCloseAnim(anims.Length - 1);
        }
        else
        {
            DoAfterClose();
        }
    }

    /// <summary>
    /// Mirror of OneByOneShowAnim walking down: [null, A] plays A, then finds index 0 null and
    /// calls DoAfterClose.
    /// </summary>
    public void OneByOneCloseAnim(int currentIndex)
    {
        for (int i = currentIndex; i >= 0; i--)
        {
            if (anims[i] == null)
            {
                if (i == 0)
                {
                    DoAfterClose();
                }
                continue;
            }

            Animation anim = anims[i];
            int nextIndex = i - 1;
            StartCoroutine(DoOneByOneCloseAnim(anim, nextIndex));

            break;
        }
    }

    private IEnumerator DoOneByOneCloseAnim(Animation anim, int nextIndex)
    {
        float duration = 0f;
        foreach (AnimationState state in anim)
        {
            if (state.name.Contains("out"))
            {

                anim[state.name].time = 0f;
                anim[state.name].speed = 1f;
                duration = anim.GetClip(state.name).length;
                anim.Play(state.name);


                break;
            }
        }
        yield return new WaitForSeconds(duration);
        if (nextIndex >= 0)
        {
            OneByOneCloseAnim(nextIndex);
        }
        else
        {
            DoAfterClose();
        }
    }

    protected virtual void DoBeforeClose()
    {
        if (beforeCloseCallback != null)
        {
            beforeCloseCallback();
            beforeCloseCallback = null;
        }

        BeforeClose();
    }

    /// <summary>
    /// The son takes priority, and only one of son or parent is shown. That Show makes it the top
    /// dialog before afterCloseCallback runs. AfterClose runs while this object is still active;
    /// deactivation comes last.
    /// </summary>
    protected virtual void DoAfterClose()
    {
        if (sonDialog != null)
        {
            sonDialog.Show(true);
        }
        else if (parentDialog != null)
        {
            parentDialog.Show(true);
        }

        if (afterCloseCallback != null)
        {
            afterCloseCallback();
            afterCloseCallback = null;
        }

        AfterClose();
        gameObject.SetActive(false);
    }

    protected virtual void BeforeClose() { }
    protected virtual void AfterClose() { }

    /// <summary>
    /// A dialog with registered float dialogs ignores this, so they must sign out before it can
    /// close.
    /// </summary>
    public virtual void DoClose()
    {
        if (floatSonDialog.Count != 0)
        {
            return;
        }
             

        Close();
    }

    void LateUpdate()
    {
        // Every active dialog gets this LateUpdate, but one press of the Android back key calls
        // DoClose only on the top dialog, or on the float dialog shown last over it.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape) && sBackKeyFrame != Time.frameCount)
        {
            UIDialog top = UIControl.gUIControl.mCurrentTopDialog;
            List<UIFloatDialog> floats = top.GetFloatSonDialog();
            if (this == (floats.Count > 0 ? floats[floats.Count - 1] : top))
            {
                // Stamped before DoClose, because closing without animation shows the son or
                // parent at once. That dialog becomes top, and its LateUpdate later in this frame
                // would otherwise take the same press.
                sBackKeyFrame = Time.frameCount;
                DoClose();
            }
        }
    }

    public void JumpTo(UIDialog targetdialog)
    {
        // Unlike Close, this has no before-close step and no closing guard, and does not reshow
        // the son or parent.
        DoJumpTo(targetdialog);
    }
    public virtual  void DoJumpTo(UIDialog targetdialog)
    {
        // The target is shown only after the out clips finish, through DoCloseToJump.
        JumpToCallback = () => { targetdialog.Show(); };
        CloseToJump(true);
    }


    public virtual void CloseToJump(bool playAnim)
    {

        if (playAnim && anims != null && anims.Length > 0)
        {
            OneByOneCloseToJumpAnim(anims.Length - 1);
        }
        else
        {
            DoCloseToJump();
        }
    }





    public void OneByOneCloseToJumpAnim(int currentIndex)
    {
        // Same reverse walk as OneByOneCloseAnim, ending in DoCloseToJump when entry 0 is null.
        if (anims != null)
        {
            for (int i = currentIndex; i >= 0; i--)
            {
                if (anims[i] == null)
                {
                    if (i == 0)
                    {
                        DoCloseToJump();
                    }
                    continue;
                }
                else
                {
                    Animation anim = anims[i];
                    int nextIndex = i - 1;
                    StartCoroutine(DoOneByOneCloseToJumpAnim(anim, nextIndex));

                    break;
                }
            }
        }
    }

    private IEnumerator DoOneByOneCloseToJumpAnim(Animation anim, int nextIndex)
    {
        float duration = 0f;
        foreach (AnimationState state in anim)
        {
            if (state.name.Contains("out"))
            {
                anim[state.name].time = 0f;
                anim[state.name].speed = 1f;
                duration = anim.GetClip(state.name).length;
                anim.Play(state.name);
                break;
            }
        }
        yield return new WaitForSeconds(duration);
        if (nextIndex >= 0)
        {
            OneByOneCloseToJumpAnim(nextIndex);
        }
        else
        {
            DoCloseToJump();
        }
    }


    /// <summary>
    /// The target's Show runs first and makes it the top dialog; then afterJumpToCallback and
    /// AfterClose run, and deactivation comes last.
    /// </summary>
    public virtual void DoCloseToJump()
    {
        if (JumpToCallback != null)
        {
            JumpToCallback();
            JumpToCallback = null;
        }

        if (afterJumpToCallback != null)
        {
            afterJumpToCallback();
            afterJumpToCallback = null;
        }


        AfterClose();
        gameObject.SetActive(false);
    }

    protected virtual void PlayShowAnimation(Animation anim, Callback afterPlay = null)
    {
        StartCoroutine(DoPlayShowAnimation( anim, afterPlay));
    }

    IEnumerator DoPlayShowAnimation(Animation anim, Callback afterPlay = null)
    {

        float duration = 0f;
        foreach (AnimationState state in anim)
        {
            // Matches only names ending in "_in", stricter than the show sequence; with no match,
            // afterPlay still runs after the zero wait.
            if (state.name.EndsWith("_in"))
            {
                anim[state.name].time = 0f;
                anim[state.name].speed = 1f;
                duration = anim.GetClip(state.name).length;
                anim.Play(state.name);
                break;
            }
        }
        yield return new WaitForSeconds(duration);

        if (afterPlay != null)
            afterPlay();
    }

    protected virtual void PlayHideAnimation(Animation anim, Callback afterPlay = null)
    {
        StartCoroutine(DoPlayHideAnimation(anim, afterPlay));
    }

    IEnumerator DoPlayHideAnimation(Animation anim, Callback afterPlay = null)
    {

        float duration = 0f;
        foreach (AnimationState state in anim)
        {
            if (state.name.EndsWith("_out"))
            {
                anim[state.name].time = 0f;
                anim[state.name].speed = 1f;
                duration = anim.GetClip(state.name).length;
                anim.Play(state.name);
                break;
            }
        }
        yield return new WaitForSeconds(duration);

        if (afterPlay != null)
            afterPlay();
    }

    public virtual void PlayAnimation(Animation anim, Callback afterPlay = null)
    {
        StartCoroutine(DoPlayAnimation(anim, afterPlay));
    }

    IEnumerator DoPlayAnimation(Animation anim, Callback afterPlay = null)
    {

        float duration = 0f;

        // Plays the Animation's default clip from its start.
        anim[anim.clip.name].time = 0f;
        anim[anim.clip.name].speed = 1f;
        duration = anim.GetClip(anim.clip.name).length;
        anim.Play(anim.clip.name);

        yield return new WaitForSeconds(duration);

        if (afterPlay != null)
            afterPlay();
    }

    public virtual void PlayAnimationByName(Animation anim,string name, Callback afterPlay = null)
    {
        StartCoroutine(DoPlayAnimationByName(anim, name, afterPlay));
    }

    IEnumerator DoPlayAnimationByName(Animation anim,string name, Callback afterPlay = null)
    {

        float duration = 0f;

        anim[name].time = 0f;
        anim[name].speed = 1f;
        duration = anim.GetClip(name).length;
        anim.Play(name);

        yield return new WaitForSeconds(duration);

        if (afterPlay != null)
            afterPlay();
    }


    public virtual void PlayAnimationByIndex(Animation anim, int index, Callback afterPlay = null)
    {
        StartCoroutine(DoPlayAnimationByIndex(anim, index, afterPlay));
    }
    IEnumerator DoPlayAnimationByIndex(Animation anim, int index, Callback afterPlay = null)
    {
        int i = 0;
        string name = string.Empty;
        // States are counted in enumeration order, so index 1 plays the second state.
        foreach (AnimationState state in anim)
        {
            if (i == index)
            {
                name = state.name;
            }
            i++;
        }


        float duration = 0f;

        anim[name].time = 0f;
        anim[name].speed = 1f;
        duration = anim.GetClip(name).length;
        anim.Play(name);

        yield return new WaitForSeconds(duration);

        if (afterPlay != null)
            afterPlay();

    }

    public virtual void PlayAnimationByClip(Animation anim, AnimationClip clip, Callback afterPlay = null)
    {
        StartCoroutine(DoPlayAnimationByClip(anim, clip, afterPlay));
    }
    IEnumerator DoPlayAnimationByClip(Animation anim, AnimationClip clip, Callback afterPlay = null)
    {
        string name = string.Empty;
        foreach (AnimationState state in anim)
        {
            // If several states use the clip, the last one enumerated wins.
            if (state.clip == clip)
                name = state.name;
        }


        float duration = 0f;

        anim[name].time = 0f;
        anim[name].speed = 1f;
        duration = anim.GetClip(name).length;
        anim.Play(name);

        yield return new WaitForSeconds(duration);

        if (afterPlay != null)
            afterPlay();

    }

    public virtual void PlayFristAnimation(Animation anim, AnimationClip[] clips, Callback afterPlay = null)
    {
        StartCoroutine(DoPlayFristAnimation( anim, clips, afterPlay));
    }

    IEnumerator DoPlayFristAnimation(Animation anim, AnimationClip[] clips,Callback afterPlay = null)
    {

        string name = string.Empty;

        // The Animation must hold a state named after the first clip.
        name = clips[0].name;



        float duration = 0f;

        anim[name].time = 0f;
        anim[name].speed = 1f;
        duration = anim.GetClip(name).length;
        anim.Play(name);

        yield return new WaitForSeconds(duration);

        if (afterPlay != null)
            afterPlay();
    }

    public virtual void PlayLastAnimation(Animation anim,AnimationClip[] clips, Callback afterPlay = null)
    {
        StartCoroutine(DoPlayLastAnimation(anim, clips, afterPlay));
    }
    IEnumerator DoPlayLastAnimation(Animation anim, AnimationClip[] clips, Callback afterPlay = null)
    {

        string name = string.Empty;
        // Plays the state named after the last clip in clips.
        name = clips[clips.Length - 1].name;

        float duration = 0f;

        anim[name].time = 0f;
        anim[name].speed = 1f;
        duration = anim.GetClip(name).length;
        anim.Play(name);

        yield return new WaitForSeconds(duration);

        if (afterPlay != null)
            afterPlay();

    }

    public virtual int GetAnimationClipsLength(Animation anim)
    {
        // Counting starts at -1, so three states return 2, the last index, and no states return
        // -1.
        int count = -1;
        foreach (AnimationState state in anim)
        {
            count++;
        }

        return count;

    }


}
