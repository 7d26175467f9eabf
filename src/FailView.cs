/*
 * Builds the failure screen shown when a fight is lost. On its one-time init it marks the fight
 * manager's result flag, pauses time, finds its labels, images and buttons by fixed child paths,
 * wires each button to a handler, and chooses between image and text variants by language. Every
 * handler plays a click sound, loads a scene and lifts the pause. The upgrade and switch buttons
 * also tell the home scene which view to open, and quit submits the saved high score and requests
 * an interstitial first. The enter, exit, pause and resume overrides only pass through to the base
 * view.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;

public class FailView : BaseView
{
    Text titleText;//闯关失败文本
    Text upgradePlayerText;//升级角色文本
    Text upgradeSwitchText;//切换武器文本
    Text refightText;//再试一次的文本 
    Text confirmText;//确定文本   

    Button buttonUpgradePlayer;
    Button buttonSwitchPlayer;
    Button buttonQuit;
    ButtonWatchAds buttonRefight;

    GameObject titleImg; //闯关失败标题图片
    Text killText;   //杀了多少丧尸
    override public void InitOnce(BaseContext context)
    {
        base.InitOnce(context);       
        // FightSceneManager.Init sets this flag back to false at the start of each fight, so it
        // stays true only from this screen's init until the next fight is set up.
        FightSceneManager.Instance.succesOrFail = true;
        //暂停时间
        TimeManager.Instance.Pause(true);
        // Paths are relative to this view's transform; if a child is renamed, Find returns null
        // and the GetComponent or gameObject access throws, which stops the rest of the init.
        killText = transform.Find("FailViewBG/img_reward/img_coin/Text").GetComponent<Text>();
        titleText = transform.Find("FailViewBG/box_title/title").GetComponent<Text>();
        titleImg = transform.Find("FailViewBG/box_title/Image").gameObject;
        upgradePlayerText = transform.Find("FailViewBG/ButtonUpgrade/Text").GetComponent<Text>();
        upgradeSwitchText = transform.Find("FailViewBG/ButtonSwitchPlayer/Text").GetComponent<Text>();
        refightText = transform.Find("ButtonRefight/Text").GetComponent<Text>();
        confirmText = transform.Find("ButtonQuit/Text").GetComponent<Text>();

        // These two images are kept as locals because only the language switch below uses them.
        var reFightImg= transform.Find("ButtonRefight/reFight").gameObject;
        var buttonQuitImg = transform.Find("ButtonQuit/image").gameObject;
        buttonUpgradePlayer = transform.Find("FailViewBG/ButtonUpgrade").GetComponent<Button>();
        buttonSwitchPlayer = transform.Find("FailViewBG/ButtonSwitchPlayer").GetComponent<Button>();
        buttonQuit = transform.Find("ButtonQuit").GetComponent<Button>();
        buttonRefight = transform.Find("ButtonRefight").GetComponent<ButtonWatchAds>();
        buttonUpgradePlayer.onClick.AddListener(OnClickButtonUpgrade);
        buttonSwitchPlayer.onClick.AddListener(OnClickButtonSwitchPlayer);
        buttonQuit.onClick.AddListener(OnClickButtonQuit);
        // The refight button gets a callback instead of a direct onClick listener; the same key
        // "5" is used below for its label text.
        buttonRefight.Init("5", OnClickButtonRefight);
        // Chinese shows the artwork title and button images and hides the text labels; every other
        // language does the reverse.
        switch (LTLocalization.LanguageType)
        {
            case LanguageType.Chinese:
                titleImg.SetActive(true);
                reFightImg.SetActive(true);
                buttonQuitImg.SetActive(true);
                titleText.gameObject.SetActive(false);
                refightText.gameObject.SetActive(false);
                confirmText.gameObject.SetActive(false);
                break;
            default:
                titleImg.SetActive(false);
                reFightImg.SetActive(false);
                buttonQuitImg.SetActive(false);
                titleText.gameObject.SetActive(true);
                refightText.gameObject.SetActive(true);
                confirmText.gameObject.SetActive(true);
                break;
        }
        // Texts are filled in whatever the language, so the hidden labels still hold localized
        // strings.
        titleText.text = LTLocalization.GetText("83");
        upgradePlayerText.text = LTLocalization.GetText("24");
        upgradeSwitchText.text = LTLocalization.GetText("25");
        refightText.text = LTLocalization.GetText("5");
        confirmText.text = LTLocalization.GetText("8");
        // The count comes from game data at init time and is not refreshed when the view is
        // entered again.
        killText.text = GunBloodGameData.Instance.EndlessTotalFuck.ToString();
    }
    override public void OnEnter(BaseContext context)
    {
        base.OnEnter(context);

    }
    override public void OnExit(BaseContext context)
    {
        base.OnExit(context);
    }
    override public void OnPause(BaseContext context)
    {
        base.OnPause(context);
    }
    override public void OnResume(BaseContext context)
    {
        base.OnResume(context);
    }

    void OnClickButtonUpgrade()
    {
        AudioManager.Instance.PlayTone("UI_Click");
        Singleton<SMSceneManager>.Instance.LoadScreen("HomeScene");        
        // enterHomeSceneMode is static, so the value set here is still there after HomeScene
        // loads.
        HomeSceneManager.enterHomeSceneMode = EnterHomeSceneMode.HomeView_character;
        //解除暂停时间
        TimeManager.Instance.UnPause(true);
    }
    void OnClickButtonSwitchPlayer()
    {
        AudioManager.Instance.PlayTone("UI_Click");
        Singleton<SMSceneManager>.Instance.LoadScreen("HomeScene");
        HomeSceneManager.enterHomeSceneMode = EnterHomeSceneMode.HomeView_gun;
        //解除暂停时间
        TimeManager.Instance.UnPause(true);
    }
    /// <summary>
    /// Unlike the other two home buttons, quit sets the home mode to none, so a view chosen on an
    /// earlier visit does not carry over.
    /// </summary>
    void OnClickButtonQuit()
    {
        AudioManager.Instance.PlayTone("UI_Click");

        // A missing key reads as 0, and only a positive score is submitted, so a player with no
        // saved score submits nothing.
        int highScore = PlayerPrefs.GetInt("HighScore", 0);
        if (highScore > 0)
        {
            PluginManager.Instance.SubmitScore(highScore);
        }
       
        PluginManager.Instance.RequestInterstitial(AdsPosition.GameMiddle);

        HomeSceneManager.enterHomeSceneMode = EnterHomeSceneMode.none;
        Singleton<SMSceneManager>.Instance.LoadScreen("HomeScene");
        //解除暂停时间
        TimeManager.Instance.UnPause(true);
    }
    void OnClickButtonRefight()
    {
        AudioManager.Instance.PlayTone("UI_Click");
        
        // The current stage id in game data is not changed here, so the reloaded FightScene sets
        // up the same stage again.
        Singleton<SMSceneManager>.Instance.LoadScreen("FightScene");
        //解除暂停时间
        TimeManager.Instance.UnPause(true);
    }
}
