/// <summary>
/// A dialog floating over the top dialog: while it is shown, that dialog's DoClose waits. It never
/// becomes the top dialog itself.
/// </summary>
public class UIFloatDialog : UIDialog
{
    protected UIDialog mFloatParentDialog;

    public void SignInFloatParentDialog(UIDialog parent)
    {
        mFloatParentDialog = parent;
    }

    /// <summary>
    /// Signs in with the top dialog instead of replacing it. A second Show does not sign in twice.
    /// </summary>
    public override void MakeRelationship()
    {
        UIDialog top = UIControl.gUIControl.mCurrentTopDialog;
        if (top != null && !top.GetFloatSonDialog().Contains(this))
        {
            top.SignInFloatSonDialog(this);
        }
    }

    /// <summary>
    /// Every way of closing ends by deactivating the dialog, so it signs out here.
    /// </summary>
    void OnDisable()
    {
        if (mFloatParentDialog != null)
        {
            mFloatParentDialog.SignOutFloatSonDialog(this);
            mFloatParentDialog = null;
        }
    }
}
