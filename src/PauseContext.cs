/*
 * Pause menu for the fight scene. PauseContext maps it to its prefab path. When the context is
 * pushed, the view pauses TimeManager on entry; on exit it unpauses and destroys its own
 * GameObject. The close button pops the context, while exit and refight load a scene directly and
 * unpause by hand, since no pop runs on those paths. Labels are localized: Chinese shows text and
 * other languages show images.
 */
using UnityEngine;
using ZendaRa;
using UnityEngine.UI;


public class PauseContext : BaseContext
{
    public PauseContext() : base(new UIType("View/FightScene/Pause"))
    {
    }
}

public class PauseView : BaseView
{
    public override void InitOnce(BaseContext context)
    {
        base.InitOnce(context);
        Init();
        Regist();
    }

    public override void OnEnter(BaseContext context)
    {
        // Paused before the base call, so game time has already stopped when the view enters.
        TimeManager.Instance.Pause();
        base.OnEnter(context);

    }

    public override void OnExit(BaseContext context)
    {
        base.OnExit(context);
        TimeManager.Instance.UnPause();
        // The view is destroyed rather than hidden, so its listeners go with it.
        Destroy(this.gameObject);
    }

    public override void OnPause(BaseContext context)
    {
        base.OnPause(context);
    }

    public override void OnResume(BaseContext context)
    {
        base.OnResume(context);
    }

    void OnClickClose()
    {
        AudioManager.Instance.PlayTone("UI_Click");
        // Popping runs OnExit, which unpauses and destroys this view.
        Singleton<ContextManager>.Instance.Pop();
    }

    void OnClickExit()
    {
        AudioManager.Instance.PlayTone("UI_Click");
        // Requests an interstitial for the mid-game ad slot before leaving for the home scene.
        PluginManager.Instance.RequestInterstitial(AdsPosition.GameMiddle);
        Singleton<SMSceneManager>.Instance.LoadScreen("HomeScene");
        TimeManager.Instance.UnPause();
    }

    void OnclickContinue()
    {
        Singleton<ContextManager>.Instance.Pop();
    }

    void OnClickButtonRefight()
    {
        AudioManager.Instance.PlayTone("UI_Click");
        // Reloads the fight scene to restart the fight.
        Singleton<SMSceneManager>.Instance.LoadScreen("FightScene");
        TimeManager.Instance.UnPause();
    }

    Button close;
    Button exit;
    ButtonWatchAds reFight;
    Text title;
    Text resume;
    Text reFightText;
    GameObject titleImg;

    /// <summary>
    /// Must run before Regist, which attaches handlers to the buttons found here.
    /// </summary>
    private void Init()
    {
        close = transform.Find("box_2/Button_close").GetComponent<Button>();
        exit = transform.Find("box_2/Button_main").GetComponent<Button>();
        reFight = transform.Find("box_2/Button_reFight").GetComponent<ButtonWatchAds>();
        title = transform.Find("box_2/titlebg/title").GetComponent<Text>();
        resume = transform.Find("box_2/Button_main/Text").GetComponent<Text>();
        titleImg = transform.Find("box_2/titlebg/Image").gameObject;
        reFightText = transform.Find("box_2/Button_reFight/Text").GetComponent<Text>();
        GameObject btnMainImg = transform.Find("box_2/Button_main/back").gameObject;
        GameObject btnReFightImg = transform.Find("box_2/Button_reFight/restart").gameObject;

        switch (LTLocalization.LanguageType)
        {
            case LanguageType.CN:
                titleImg.SetActive(false);
                btnMainImg.SetActive(false);
                btnReFightImg.SetActive(false);
                title.gameObject.SetActive(true);
                resume.gameObject.SetActive(true);
                reFightText.gameObject.SetActive(true);
                break;

            default:
                titleImg.SetActive(true);
                btnMainImg.SetActive(true);
                btnReFightImg.SetActive(true);
                title.gameObject.SetActive(false);
                resume.gameObject.SetActive(false);
                reFightText.gameObject.SetActive(false);
                break;
        }

        title.text = LTLocalization.GetText("4");
        resume.text = LTLocalization.GetText("6");
        reFightText.text = LTLocalization.GetText("5");
    }

    private void Regist()
    {
        exit.onClick.AddListener(OnClickExit);
        close.onClick.AddListener(OnClickClose);
        // The refight button takes the key 5 and the refight handler through its own Init rather
        // than an onClick listener.
        reFight.Init("5", OnClickButtonRefight);
    }
}
