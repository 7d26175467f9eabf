/*
 * Runs the settings panel: on first init it looks up its buttons by child path, wires their click
 * handlers and syncs the music and sound toggles with AudioManager. AudioManager receives the new
 * status on every toggle. While the panel is open in FightScene, TimeManager is paused on enter
 * and unpaused on exit. A static instance and the static Success handler, registered for
 * "iap_event" while the object is enabled, grey out the no-ads button once that purchase succeeds.
 */
using UnityEngine;
using ZendaRa;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class SettingView : BaseView
{
    /// <summary>
    /// Set by the first SettingView to wake; later ones leave it unchanged. Success reaches the
    /// no-ads button through it.
    /// </summary>
    public static SettingView instance;
    public Button soundOnOrOff;
    public Button musicOnOrOff;
    public Button sendMessage;
    public Button share;
    public Button myFavourite;
    public ButtonIap noAds;
    public Button backBtn;

    public GameObject musicOff;
    public GameObject soundOff;
    private bool isMusicOn;
    private bool isSoundOn;
    /// <summary>
    /// Writing the property pushes the value to AudioManager.MusicStatus and shows the off marker
    /// only when music is off; writing the backing field alone does neither.
    /// </summary>
    public bool IsMusicOn
    {
        get { return isMusicOn; }
        set
        {
            isMusicOn = value;
            AudioManager.Instance.MusicStatus = IsMusicOn;
            musicOff.SetActive(!IsMusicOn);
        }
    }
    public bool IsSoundOn
    {
        get { return isSoundOn; }
        set
        {
            isSoundOn = value;
            AudioManager.Instance.SoundStatus = IsSoundOn;
            soundOff.SetActive(!IsSoundOn);
        }
    }
    /// <summary>
    /// GetUIComponent must run before InitUIComponent, because the latter adds listeners to the
    /// buttons the former looks up.
    /// </summary>
    public override void InitOnce(BaseContext context)
    {
        base.InitOnce(context);
        GetUIComponent();
        InitUIComponent();
    }

    public override void OnExit(BaseContext context)
    {
        base.OnExit(context);
        // Unity destroys the object at the end of the frame, so the unpause below still runs.
        Destroy(this.gameObject);
        if (Singleton<SMSceneManager>.Instance.CurrentScene == "FightScene")
        {
            TimeManager.Instance.UnPause(true);
        }
    }

    public override void OnEnter(BaseContext context)
    {
        base.OnEnter(context);
        if (Singleton<SMSceneManager>.Instance.CurrentScene == "FightScene")
        {
            TimeManager.Instance.Pause(true);
        }
    }
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    private void InitUIComponent()
    {
        backBtn.onClick.AddListener(delegate
        {
            Singleton<ContextManager>.Instance.Pop();
            AudioManager.Instance.PlayTone("UI_Click");        });
        soundOnOrOff.onClick.AddListener(SoundOnOrOff);
        musicOnOrOff.onClick.AddListener(MusicOnOrOff);
        share.onClick.AddListener(Share);
        myFavourite.onClick.AddListener(Favourite);
        // With ads already disabled the no-ads button is only made non-interactable; otherwise it
        // is bound to the "9999" product entry, the same id Success checks for.
        if (PluginManager.Instance.AdsDisable)
        {
            noAds.GetComponent<Button>().interactable = false;
        }
        else
        {
            noAds.Init(GameData.Instance.iapProductDictionary["9999"]);
        }
        sendMessage.onClick.AddListener(SendMessages);
        // Music goes through the property, which writes the same value back to AudioManager; sound
        // sets only the field, so both off markers are set explicitly afterwards.
        IsMusicOn = AudioManager.Instance.MusicStatus;
        isSoundOn = AudioManager.Instance.SoundStatus;
        soundOff.SetActive(!IsSoundOn);
        musicOff.SetActive(!IsMusicOn);
    }

    /// <summary>
    /// The IAP listener is held only while the object is enabled, so purchases completing while it
    /// is inactive are not seen here.
    /// </summary>
    void OnEnable()
    {
        Singleton<XJEventManager>.Instance.AddListener("iap_event", Success);
    }

    void OnDisable()
    {
        Singleton<XJEventManager>.Instance.RemoveListener("iap_event", Success);
    }


    private void SoundOnOrOff()
    {
        IsSoundOn = !IsSoundOn;
        AudioManager.Instance.PlayTone("UI_Click");
    }
    private void MusicOnOrOff()
    {
        IsMusicOn = !IsMusicOn;
        AudioManager.Instance.PlayTone("UI_Click");
    }
    private void Share()
    {
        AudioManager.Instance.PlayTone("UI_Click");
        Utility.Share();
    }
    private void Favourite()
    {
        Utility.RateUs();
        AudioManager.Instance.PlayTone("UI_Click");
    }
    private void SendMessages()
    {
        Utility.SendEmail(ZendaRaData.Instance.pluginManagerConfig.developerEmail);
        AudioManager.Instance.PlayTone("UI_Click");
    }

    /// <summary>
    /// Each path is relative to this panel; child index 1 of each toggle button is taken as its off
    /// marker.
    /// </summary>
    private void GetUIComponent()
    {
        soundOnOrOff = findComponentInChildren<Button>("bg1/SoundOnOrOff");
        musicOnOrOff = findComponentInChildren<Button>("bg1/MusicOnOrOff");
        myFavourite = findComponentInChildren<Button>("bg1/MyFavourite");
        share = findComponentInChildren<Button>("bg1/Share");
        sendMessage = findComponentInChildren<Button>("bg1/Message");
        noAds = findComponentInChildren<ButtonIap>("bg1/NoAds");
        backBtn = findComponentInChildren<Button>("bg1/bg2/Back");
        musicOff = musicOnOrOff.transform.GetChild(1).gameObject;
        soundOff = soundOnOrOff.transform.GetChild(1).gameObject;

        GameObject titleImg = transform.Find("bg1/title_img").gameObject;
        Text titleText = transform.Find("bg1/title_text").GetComponent<Text>();

        // Chinese shows the title image and hides the text; every other language shows the
        // localized text instead.
        switch (LTLocalization.LanguageType)
        {
            case LanguageType.CN:
                titleImg.SetActive(true);
                titleText.gameObject.SetActive(false);
                break;
            default:
                titleImg.SetActive(false);
                titleText.gameObject.SetActive(true);
                break;
        }
        titleText.text = LTLocalization.GetText("3");
    }

    /// <summary>
    /// Transform.Find returns null for a missing path, so a wrong path surfaces as a
    /// NullReferenceException here.
    /// </summary>
    private T findComponentInChildren<T>(string path)
    {
        return this.transform.Find(path).GetComponent<T>();
    }



    /// <summary>
    /// Static so it can be registered as an event delegate; it casts args to IapEventArgs, so any
    /// other args type throws InvalidCastException. Only a successful purchase of product "9999"
    /// disables the button and stops ads.
    /// </summary>
    public static void Success(System.Object sender, System.EventArgs args)
    {
        IapEventArgs g_args = (IapEventArgs)args;
        if (g_args.Success && g_args.iapProductId.Equals("9999"))
        {
            SettingView.instance.noAds.GetComponent<Button>().interactable = false;
            PluginManager.Instance.SetDontShowAds();
        }
    }

}
