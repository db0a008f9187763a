/*
 * Serves as the scene-wide hub for screens, popups, the game camera and music. Awake publishes
 * this instance in the static gUIControl field so dialogs and game code can reach it, then starts
 * the ad and SDK singletons and subscribes to ad events. Start zooms the camera to scale 1 and
 * records that depth, closes every screen except the library, resumes ads, enables hints and may
 * start music. The Show methods build popup prefabs under the canvas on demand and cache them in
 * fields. SetCurrentLevel loads or creates the save data for a level, which ExitGame records and
 * then clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using XiaoMing;
using SolviVex;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json;
public class UIControl : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so code running before that sees null; every UIDialog writes its top-dialog
    /// link through it.
    /// </summary>
    public static UIControl gUIControl = null;


    /// <summary>
    /// Passed to HintConfig in EnableHint as its count argument.
    /// </summary>
    public const int DEFAULT_HINT_COUNT = 40;
    public const int HINT_REWARD_NUM = 10;

    /// <summary>
    /// Messenger message names; of these, this class broadcasts only GAME_POLY_UPDATE, from
    /// ExitGame.
    /// </summary>
    public const string GAME_MISS_POLY = "game_miss_poly";
    public const string GAME_FINDED_POLY = "game_finded_poly";
    public const string GAME_PAINT_POLY = "game_paint_poly";
    public const string GAME_POLY_UPDATE = "game_poly_update";
    public const string GAME_POLY_READY = "game_poly_ready";
    public const string GAME_HINT_SCALE_END = "game_hint_scale_end";
    public const string GAME_FINISHED = "game_finished";
    public const string GAME_FINISH_ANIM_END = "game_finish_anim_end";

    public const string SOUND_BUTTON = "Btn_tap.wav";
    public const string SOUND_FINISHED = "Complete.wav";
    public const string SOUND_FIRE = "Fireworks.wav";
    public const string SOUND_MATCH = "Match.wav";

    public const string BACKGROUND_MUSIC = "Background01.mp3"; 


    [HideInInspector]
    public Camera gameCamera;
    [HideInInspector]
    public Camera uiCamera;
    [HideInInspector]
    public Canvas canvas;

    /// <summary>
    /// The AudioSource on this same GameObject, fetched in Awake and driven by PlayMusic and
    /// StopMusic.
    /// </summary>
    public AudioSource mMusic { get;private set; }
    private float mMaxZoomCameraDistance;
    private float mMoreMaxZoomCameraDistance;
    private float mBeginShowNumberDistance;
    private float mEndShowNumberDistance;
    private float mAutoShowNumberDistance;

    /// <summary>
    /// Becomes true on banner_request_end and false on banner_failed in OnAdSdkEventFire; it starts
    /// false.
    /// </summary>
    public bool mAdBannerLoaded { get; private set; }
    public bool mAdPlacementInited { get; private set; }

    #region Cache

    public UIOption uiOption;
    public UILibrary uiLibrary;
    public UIMyWorks uiMyWorks;
    public UIGame uiGame;
    public UILoading uiLoading;
    public UIBoard uiBoard;
    public UITopicLibrary uiTopicLibrary;
    public UIDaily uiDaily;
    public UIPopup uiTimeOut;
    public UIPopup uiUnlock;
    private UIPopup uiHintReward;
    private UIPay uiPay;
    private UITipSaved uiTipSave;
    private UITipSaved uiTipDone;
    private UIGuide uiGuide;
    private UITipRate uiRate;
    private UITipVideoUnavailable uiVideoUnavailable;
    private UIGuide uiHintGuide;
    private UIHintFetch uiHintFetch;
    private UIGetCrown uiGetCrown;

    #endregion
    /// <summary>
    /// Maps a level fileName to the value from Utils.GetTimeStamp, written by AddLevelTimeStamp;
    /// created in Awake.
    /// </summary>
    public Dictionary<String, int> mLevelsTimeStamp { get; set; }
    

    /// <summary>
    /// Null while no level is open: SetCurrentLevel fills it and ExitGame clears it.
    /// IsLevelFinished and AddLevelTimeStamp allow null, but ExitGame reads it without a check.
    /// </summary>
    public DataLevelSave mCurrentDataLevel
    {
        get;
        set;
    }
    //上次选择关卡类型
    public Define.GameType mGameType { get; set; }

    /// <summary>
    /// Replaced by whichever UIDialog last ran Show, through MakeRelationship; UIDialog reads it to
    /// route the Android back key.
    /// </summary>
    public UIDialog mCurrentTopDialog { get; set; }

    public bool IS_DEBUG = false;
    public bool IS_VIP = false;


    /// <summary>
    /// The lambda opens the hint fetch dialog through the static instance, and uiBoard.TryHint is
    /// handed over as the second callback, so uiBoard must already be assigned.
    /// </summary>
    public void EnableHint()
    {
        var config = new HintConfig(DEFAULT_HINT_COUNT, () => { gUIControl.ShowHintFetch(); }, gUIControl.uiBoard.TryHint);
        Singleton<ItemsManager>.Instance.InitHint(config);
    }

    private static Callback wu;


    /// <summary>
    /// canvas must already be set, because the GDPR dialog is parented under canvas.transform.
    /// </summary>
    void Awake()
    {
        Application.targetFrameRate = 60;
     
        // Set before the singleton calls below, so anything they reach through gUIControl finds
        // this instance.
        gUIControl = this;
        Singleton<AdLogicManager>.Instance.ShowGDPRDialog(canvas.transform);
        Singleton<FBSdk>.Instance.Init();
        Singleton<AudioSourcePool>.Instance.defaultPath = "Sound/";
        mMusic = GetComponent<AudioSource>();

        mLevelsTimeStamp = new Dictionary<string, int>();
        Messenger.AddListener<AdBase, AdBase.AdEvent>("MESSAGE_ADSDK_EVENT", OnAdSdkEventFire);
        
        

    }
    private List<string> whiteList = new List<string>() { "e1171a2bf2b69baa311b9531d35c08f5",
            "737782bcecc25bfc35b5eb343ab98a2d",
            "c11899c5b62292f9aa43a02780502756",
            "5B3125A5-F8C8-5FAF-9552-D47E75E2DB20",
            "d41684b7e9df419bce5fa0feba71ead898735d43",
            "843d10e7cc4198f9865307a07ced4704",
            "eb2048eee859583c9bbcdab0bf68b531" };

    /// <summary>
    /// ZoomCamera runs before the z is read, so originFocalDist holds the depth for scale 1;
    /// MoveCamera divides by it and ResetCamera returns to it.
    /// </summary>
    void Start()
    {
        ZoomCamera(1f);
        originFocalDist = gameCamera.transform.position.z;
        uiOption.Close(false);
        uiMyWorks.Close(false);
        uiGame.Close(false);
        // Only the loading screen closes with its animation.
        uiLoading.Close(true);
		uiDaily.Close(false);
	
        uiLibrary.Show(false);

        Singleton<AdSdk>.Instance.OnResume();

        EnableHint();

        // Music starts here only if the saved setting is on.
        if (Singleton<DataSetting>.Instance.GetMusic())
        {
            PlayMusic();
        }

    }

    public float originFocalDist { get; private set; }

    public bool beginRenderLine { get; set; }

    /// <summary>
    /// False when no level is loaded; otherwise DataLevel is asked by the level's file name.
    /// </summary>
    public bool IsLevelFinished()
    {
        if (mCurrentDataLevel != null)
        {
            return Singleton<DataLevel>.Instance.isFinishedLevel(mCurrentDataLevel.fileName);
        }
        return false;       
    }

    /// <summary>
    /// 当前缩放规模
    /// </summary>
    public enum SCALE { NORMAL, MEDIUM, LARGE }


    /// <summary>
    /// 根据当前视图缩放倍数获取缩放规模
    /// </summary>
    /// <returns></returns>
    public SCALE GetCurrentScale()
    {
        // Bounds are inclusive: 5 gives NORMAL, 12 gives MEDIUM, 15 gives MEDIUM, 15.1 gives
        // LARGE.
        if (uiBoard.cameraViewScale <= 5f)
            return SCALE.NORMAL;
        else if (uiBoard.cameraViewScale <= 15f)
            return SCALE.MEDIUM;
        else
            return SCALE.LARGE;
        }

    //------event handle------
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
            Singleton<AdSdk>.Instance.OnResume();
        else
            Singleton<AdSdk>.Instance.OnPause();
    }




    //------ad sdk------
    void OnAdSdkEventFire(AdBase ad, AdBase.AdEvent e)
    {
        // Any other event leaves mAdBannerLoaded unchanged.
        switch (e)
        {
            case AdBase.AdEvent.banner_request_end:
                mAdBannerLoaded = true;
                break;
            case AdBase.AdEvent.banner_failed:
                mAdBannerLoaded = false;
                break;
        }
    }
    //------------------

    public void Loading(Callback loading)
    {
        // UIDialog.DoAfterShow runs this once after the show step and then clears it.
        uiLoading.afterShowCallback = loading;
        uiLoading.Show();
    }

    public void ShowPay()
    {
        // The Show* methods below create their dialog once, while the cached field is null, and
        // show it on every call; ShowTipDone, ShowRate and ShowGetCrown show it only when created.
        if (uiPay == null)
        {
            uiPay = UIDialog.Create<UIPay>(canvas.transform, "UIPay");
        }
        uiPay.Show();
    }

    public void ShowTimeOut()
    {
        if (uiTimeOut == null)
        {
            uiTimeOut = UIDialog.Create<UIPopup>(canvas.transform, "UITimeOut");
        }
        uiTimeOut.Show();

    }
    public void ShowTipUnlock(Callback closeCallback = null)
    {
        if (uiUnlock == null)
        {
            uiUnlock = UIDialog.Create<UIPopup>(canvas.transform, "UIUnlock");
        }
        // Only a non-null argument is stored, so passing null leaves any callback that has not yet
        // fired in place.
        if (closeCallback != null)
            uiUnlock.beforeCloseCallback = closeCallback;
        uiUnlock.Show();

    }
    public void ShowTipSave(bool isShowSuccess, Callback closeCallback = null)
    {

        if (uiTipSave == null)
        {
            uiTipSave = UIDialog.Create<UITipSaved>(canvas.transform, "UITipSaved");
        }
        uiTipSave.isShowSuccess = isShowSuccess;
        if (closeCallback != null)
            uiTipSave.afterCloseCallback = closeCallback;
        uiTipSave.Show();
    }

    public void ShowTipDone(Callback closeCallback = null)
    {

        if (uiTipDone == null)
        {
            uiTipDone = UIDialog.Create<UITipSaved>(canvas.transform, "UITipDone");
            if (closeCallback != null)
                uiTipDone.afterCloseCallback = closeCallback;
            uiTipDone.Show();
        }
    }

    public void ShowRate(Callback closeCallback = null)
    {
        if (uiRate == null)
        {
            uiRate = UIDialog.Create<UITipRate>(canvas.transform, "UITipRate");
            if (closeCallback != null)
                uiRate.afterCloseCallback = closeCallback;
            uiRate.Show();
        }
    }

    public void ShowGuide()
    {

        if (uiGuide == null)
        {
            uiGuide = UIDialog.Create<UIGuide>(canvas.transform, "UIGuide");
        }
        uiGuide.Show();

    }

    public void ShowHintFetch()
    {
        if (uiHintFetch == null)
        {
            uiHintFetch = UIDialog.Create<UIHintFetch>(canvas.transform, "UIGetHints");
        }
        uiHintFetch.Show();
    }


    /// <summary>
    /// 显示提示引导面板
    /// </summary>
    /// <param name="closeCallback"></param>
    public void ShowHintGuide(Callback closeCallback = null)
    {
        // The flag is set and saved after showing, so the guide appears once per save and later
        // calls return here.
        ItemsGameSaver data = Singleton<ItemsManager>.Instance.GetData();
        if (data.hintGuideShowed == true)
            return;


        if (uiHintGuide == null)
        {
            uiHintGuide = UIDialog.Create<UIGuide>(canvas.transform, "UIHintsGuide");
            // The close callback is attached only on first creation; later calls reuse the dialog
            // without it.
            if (closeCallback != null)
                uiHintGuide.beforeCloseCallback = closeCallback;
            uiHintGuide.Show();

        }
        else
        {
            uiHintGuide.Show();
        }
        data.hintGuideShowed = true;
        Singleton<ItemsManager>.Instance.Save();


    }


    /// <summary>
    /// 显示提示奖励面板
    /// </summary>
    /// <param name="rewardNum"></param>
    public void ShowHintReward(int rewardNum, Callback closeCallback = null)
    {
        // The count is refreshed and the dialog shown on every call, but the close callback is
        // attached only when it is first created.
        if (uiHintReward == null)
        {
            uiHintReward = UIDialog.Create<UIPopup>(canvas.transform, "UIGotHints");

            if (closeCallback != null)
                uiHintReward.beforeCloseCallback = closeCallback;
        }
        uiHintReward.mHintText.text = rewardNum.ToString();
        uiHintReward.Show();
    }

    public void ShowVideoUnavailable()
    {
        if (uiVideoUnavailable == null)
        {
            uiVideoUnavailable = UIDialog.Create<UITipVideoUnavailable>(canvas.transform, "UITipVideoUnavailable");
            // The analytics event is sent only when the dialog is first created, not on every
            // show.
            Singleton<AdSdk>.Instance.UmengOnEvent("ex_no_video");
        }
        uiVideoUnavailable.Show();

    }

    public void ShowGetCrown()
    {
        if (uiGetCrown == null)
        {
            uiGetCrown = UIDialog.Create<UIGetCrown>(canvas.transform, "UIGetCrown");
            uiGetCrown.Show();
        }

    }

    /// <summary>
    /// Does nothing without a level; otherwise stores the current time, overwriting any earlier
    /// entry for that file.
    /// </summary>
    public void AddLevelTimeStamp()
    {
        if (mCurrentDataLevel == null)
            return;
        if (!mLevelsTimeStamp.ContainsKey(mCurrentDataLevel.fileName))
        {
            mLevelsTimeStamp.Add(mCurrentDataLevel.fileName, Utils.GetTimeStamp());
        }
        else
        {
            mLevelsTimeStamp[mCurrentDataLevel.fileName] = Utils.GetTimeStamp();
        }
    }

    public void PreStartGame(Callback finished)
    {
        // Board and game objects are activated before StartGame, which receives finished
        // unchanged.
        uiBoard.gameObject.SetActive(true);
        uiGame.gameObject.SetActive(true);
        gUIControl.uiBoard.StartGame(finished);
    }

    /// <summary>
    /// An existing save wins; otherwise the level JSON under Resources "Level/json/" is
    /// deserialized into PolyData and a new save is created. levelType is written in both cases, so
    /// the latest choice replaces a stored one.
    /// </summary>
    public void SetCurrentLevel(string fileName, Define.LevelType levelType)
    {
        mCurrentDataLevel = Singleton<DataLevel>.Instance.LoadLevel(fileName);
        if (mCurrentDataLevel == null)
        {

            TextAsset asset = Resources.Load<TextAsset>("Level/json/" + fileName);
            PolyData polyData = JsonConvert.DeserializeObject<PolyData>(asset.text);
            mCurrentDataLevel = Singleton<DataLevel>.Instance.CreateDataLevel(fileName, levelType, polyData, true);
            //创建存档文件。
        }
        mCurrentDataLevel.levelType = levelType;


    }

    /// <summary>
    /// The level counts as a work only when at least one poly has RIGHT status. The update is
    /// broadcast with fileName before mCurrentDataLevel is cleared, because the broadcast needs it.
    /// Unused assets are then unloaded and a GC forced.
    /// </summary>
    public void ExitGame()
    {
        if (mCurrentDataLevel.polys.ContainsValue(DataLevelSave.polyStatus.RIGHT))
        {
            gUIControl.AddLevelTimeStamp();
            Singleton<DataLevel>.Instance.SetMyWorkLevel(mCurrentDataLevel.fileName, true);
        }

        Messenger.Broadcast<string>(GAME_POLY_UPDATE, mCurrentDataLevel.fileName);
        uiGame.Recycle();

        uiBoard.Reset();
        mCurrentDataLevel = null;

        Resources.UnloadUnusedAssets();
        System.GC.Collect();

    }
    public void ResetCamera()
    {
        gameCamera.transform.position = new Vector3(0, 0, originFocalDist);
        ZoomCamera(1f);
    }

    #region 设置相机 拖动 缩放
    /// <summary>
    /// Since fieldOfView is vertical, this depth makes the view span 1280/scale units at z = 0; it
    /// is negated to place the camera on negative z. For example, scale 2 with a 60-degree view
    /// gives -(320 / 0.577) ≈ -554.3.
    /// </summary>
    public float GetCameraDistanceByScale(float scale)
    {
        return -(1280.0f / scale * 0.5f) / Mathf.Tan(Mathf.Deg2Rad * gameCamera.fieldOfView * 0.5f);
    }




    public void ZoomCamera(float scale)
    {
        Transform cameraTransform = gameCamera.transform;
        Vector3 pos = cameraTransform.position;
        // Only z changes, so the pan position stays the same.
        pos.z = GetCameraDistanceByScale(scale);
        cameraTransform.position = pos;
    }

    public void MoveCamera(Vector3 posDiff)
    {
        Transform cameraTransform = gameCamera.transform;
        Vector3 pos = cameraTransform.position;
        // The pan is scaled by current depth over base depth: at scale 2, z is half of
        // originFocalDist, so a 10-unit drag moves the camera 5. Both values are negative, so the
        // ratio is positive.
        cameraTransform.position = pos - posDiff * (cameraTransform.position.z / originFocalDist);


    }
    #endregion

    #region 设置背景主题音乐
    public void PlayMusic()
    {
        // A track that is already playing is not restarted.
        if (!mMusic.isPlaying)
            mMusic.Play();
    }

    public void StopMusic()
    {
        mMusic.Stop();
    }
    #endregion

    #region 倒计时

    /// <summary>
    /// An exact, case-sensitive match against the fixed whiteList entries.
    /// </summary>
    public bool IsWhiteList(string id)
    {
        return whiteList.Contains(id);
    }


    #endregion


    /// <summary>
    /// Must be run with StartCoroutine; cb runs after time seconds of scaled time, and a null cb
    /// just waits.
    /// </summary>
    public IEnumerator DoWaitFor(float time, Callback cb)
    {
        yield return new WaitForSeconds(time);
        if (cb != null)
            cb();
    }


   
}
