/// <summary>
/// Keeps the GDPR consent: whether the dialog is still to be shown, and the choice ads start with.
/// </summary>
public class DataGDPRConfirm : Singleton<DataGDPRConfirm>
{
    const string keyData = "GDPRConfirm";

    GDPRConfirm dataSave;

    void Awake()
    {
        dataSave = Singleton<GameSaveData>.Instance.Load<GDPRConfirm>(keyData);
        if (dataSave == null)
        {
            dataSave = new GDPRConfirm();
        }
    }

    void Save()
    {
        Singleton<GameSaveData>.Instance.Save(keyData, dataSave);
    }

    public bool GetGDPRFirstShow()
    {
        return dataSave.firstShow;
    }

    public void SetGDPRFirstShow(bool show)
    {
        dataSave.firstShow = show;
        Save();
    }

    public bool GetGDPRAgreeState()
    {
        return dataSave.agree;
    }

    public void SetGDPRAgreeState(bool agree)
    {
        dataSave.agree = agree;
        Save();
    }
}
