/*
 * Builds the stage-clear panel. On first init it marks the fight as won, pauses time, localizes
 * the title and quit button, and adds the current stage's gold award to the first profile while
 * displaying it. The double-reward button calls GetDoubleReward, which adds the award once more
 * and greys the button. Quit advances the saved main-mission progress, submits a stored high
 * score, requests an interstitial and loads the home scene. Return unpauses and pops the panel.
 * The file also declares the context for the ad reward view.
 */
using UnityEngine;
using ZendaRa;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class WinView : BaseView
{

    private Button returnBtn;//返回关卡选择
    private ButtonWatchAds  doubleRewardBtn; //翻倍奖励按钮
    private Button confirmBtn; //退出

    private Text titleText;
    private Text coinNumberText;
    private Text doubleRewardText;
    private Text confirmText;
    private GameObject titleImg;

    private string currentStageId;

    public override void OnEnter(BaseContext context)
    {
        base.OnEnter(context);
    }

    public override void OnExit(BaseContext context)
    {
        base.OnExit(context);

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

    public override void InitOnce(BaseContext context)
    {
        base.InitOnce(context);
            // The pause taken here is released by both OnClickQuit and OnReturnClick.
            FightSceneManager.Instance.succesOrFail = true;
        TimeManager.Instance.Pause(true);

        returnBtn = transform.Find("WinViewBG/return").GetComponent<Button>();
        doubleRewardBtn = transform.Find("WinViewBG/ButtonWatchADs").GetComponent<ButtonWatchAds>();
        confirmBtn = transform.Find("WinViewBG/ButtonSkipLevel").GetComponent<Button>();

        titleText = transform.Find("WinViewBG/img_title/txt_title").GetComponent<Text>();
        coinNumberText = transform.Find("WinViewBG/img_reward/img_coin/Text").GetComponent<Text>();
        doubleRewardText = transform.Find("WinViewBG/ButtonWatchADs/Text").GetComponent<Text>();
        confirmText = transform.Find("WinViewBG/ButtonSkipLevel/Text").GetComponent<Text>();
        GameObject btnBG = transform.Find("WinViewBG/ButtonSkipLevel/image").gameObject;

        titleImg = transform.Find("WinViewBG/img_title/Image").gameObject;

        switch (LTLocalization.LanguageType)
        {
            case LanguageType.CN:
                titleImg.SetActive(true);
                btnBG.SetActive(true);
                titleText.gameObject.SetActive(false);
                confirmText.gameObject.SetActive(false);
                break;
            default:
                titleImg.SetActive(false);
                btnBG.SetActive(false);
                titleText.gameObject.SetActive(true);
                confirmText.gameObject.SetActive(true);
                break;
        }

        titleText.text = LTLocalization.GetText("63");

        confirmText.text = LTLocalization.GetText("6");
        // The button gets id "93" and GetDoubleReward as its callback; when that callback fires is
        // decided inside ButtonWatchAds.
        doubleRewardBtn.Init("93", GetDoubleReward);

        confirmBtn.onClick.AddListener(OnClickQuit);
        returnBtn.onClick.AddListener(OnReturnClick);
        currentStageId = GunBloodGameData.Instance.currentStageId;
        coinNumberText.text = "+" + GameData.Instance.stageDataDictionary[currentStageId].goldAward;
        // Gold is credited as soon as the panel initializes, so the base reward does not depend on
        // which button is pressed.
        GameData.Instance.profileList[0].Gold += GameData.Instance.stageDataDictionary[currentStageId].goldAward;

        // On stage 3020 the quit button is disabled and greyed, leaving only the return and
        // double-reward buttons usable.
        if (currentStageId == "3020")
        {
            confirmBtn.enabled = false;
            confirmBtn.GetComponent<Image>().sprite = ZendaRaData.Instance.spriteCollectionConfig.uiSpriteCollectionDictionary["btnSpriteArray"]["btn_gray"];
        }
    }

    /// <summary>
    /// 领取翻倍奖励
    /// </summary>
    private void GetDoubleReward()
    {
        AudioManager.Instance.PlayTone("UI_Click");
        // The label shows twice the award, but only one more award is added, because the first was
        // credited in InitOnce. For example, an award of 50 shows "+100" and gives 100 in total.
        coinNumberText.text = "+" + GameData.Instance.stageDataDictionary[currentStageId].goldAward*2;
        GameData.Instance.profileList[0].Gold += GameData.Instance.stageDataDictionary[currentStageId].goldAward;
        // Disabling the Button component and swapping in the grey sprite stops further clicks from
        // claiming the reward again.
        doubleRewardBtn.GetComponent<Button>().enabled = false;
        doubleRewardBtn.GetComponent<Image>().sprite = ZendaRaData.Instance.spriteCollectionConfig.uiSpriteCollectionDictionary["btnSpriteArray"]["btn_gray"];

    }

    /// <summary>
    /// 带返回主界面
    /// </summary>
    private void OnClickQuit()
    {
        AudioManager.Instance.PlayTone("UI_Click");

        // A nextStageId of "-1" marks the last stage; in that case progress is set to the current
        // stage itself.
        if (!GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].nextStageId.Equals("-1"))
        {
            GunBloodGameData.Instance.currentStageId = GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].nextStageId;
            // Progress only moves forward, and both ids are parsed as integers, so they must be
            // numeric. Stages 1097 to 1099 never become progress. For example, progress 1004 with
            // next stage 1005 stores 1005, while next stage 1003 leaves 1004.
            if (int.Parse(GunBloodGameData.Instance.currentStageId) > int.Parse(GameData.Instance.profileDictionary["0"].MainMissionProgress)
                && !GunBloodGameData.Instance.currentStageId.Equals("1097")
                && !GunBloodGameData.Instance.currentStageId.Equals("1098")
                && !GunBloodGameData.Instance.currentStageId.Equals("1099"))
            {
                GameData.Instance.profileDictionary["0"].MainMissionProgress = GunBloodGameData.Instance.currentStageId;
            }
        }
        else
        {
            GameData.Instance.profileDictionary["0"].MainMissionProgress = GunBloodGameData.Instance.currentStageId;
            
        }

        // A missing or zero high score is not submitted.
        int highScore = PlayerPrefs.GetInt("HighScore",0);
        if (highScore > 0)
        {
            PluginManager.Instance.SubmitScore(highScore);
        }

        PluginManager.Instance.RequestInterstitial(AdsPosition.GameMiddle);
        HomeSceneManager.enterHomeSceneMode = EnterHomeSceneMode.none;
        Singleton<SMSceneManager>.Instance.LoadScreen("HomeScene");
        TimeManager.Instance.UnPause(true);
    }

    private void OnReturnClick()
    {
        AudioManager.Instance.PlayTone("UI_Click");
        TimeManager.Instance.UnPause(true);
        Singleton<ContextManager>.Instance.Pop();
    }
}

/// <summary>
/// Context naming the HomeScene prefab path for AdsRewardView.
/// </summary>
public class AdsRewardContext : BaseContext {
	public AdsRewardContext():base(new UIType("View/HomeScene/AdsRewardView"))
	{}
}
