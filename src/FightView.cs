/*
 * Drives the fight-scene HUD. It finds its widgets by path once, then runs a one-second stage
 * countdown that drains the timer image and pushes the fail screen at zero, and it shows a fire
 * effect while the main player is breaking. On some chapter-one stages it also runs a repeating
 * dog loop: a tip shakes, the dog walks in, waits and walks back, and a short window in between
 * sets dogComming, which Update turns into a fail if the player is breaking. A GAME_WIN event in
 * mission mode freezes the countdown, and Instance lets other code reach the enabled view, for
 * example to call StopDogAppear.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using ZendaRa;

public class FightView : BaseView
{
    /// <summary>
    /// Set in OnEnable and cleared in OnDisable, so it is null whenever no view is enabled.
    /// </summary>
    public static FightView Instance;
    private Button pauseBtn;
    private Image time;
    public Image noise;
    public Image progress;
    public Image img;
    public XJText xjText;
    private Button settingBtn;
    private GameObject fireObj;
    public DOTweenAnimation noiseShakeAni;
    public DOTweenAnimation noiseScaleAni;
    /// <summary>
    /// Seconds left in the stage; starts at the stage's Time and drops by one on each CountDown
    /// call.
    /// </summary>
    private int coolTime;
    private GameObject tipObj;
    private Vector3 tipPos;
    private Vector3 dogPos;
    private Transform dogTran;
    /// <summary>
    /// True from half a second after the tip shake ends until DisplayTip clears it; while it is
    /// set, a breaking player triggers PushFail.
    /// </summary>
    private bool dogComming;
    /// <summary>
    /// Set by OnGameWin in mission mode; CountDown keeps being invoked but returns at once.
    /// </summary>
    private bool stopTime;

    /// <summary>
    /// Guards the low-time scale animation so it restarts only once per view.
    /// </summary>
    private bool isOnce = false;

    /// <summary>
    /// Set by StopDogAppear; a pending tip callback then skips the dog walk.
    /// </summary>
    private bool isMove = false;

    private Player MainPlayer;

    private string totalKillText;

    private TouchPhase attackButtonTouchPhase;

    private Touch attackButtonTouch;



    void OnEnable()
    {
        Instance = this;
        // Paired with the removal in OnDisable, so a disabled view holds no GAME_WIN listener.
        Singleton<XJEventManager>.Instance.AddListener("GAME_WIN", OnGameWin);
    }

    void OnDisable()
    {
        Instance = null;
        Singleton<XJEventManager>.Instance.RemoveListener("GAME_WIN", OnGameWin);
    }

    public override void InitOnce(BaseContext context)
    {
        base.InitOnce(context);
        pauseBtn = transform.Find("Button_stop").GetComponent<Button>();
        noise = transform.Find("noiseBg/Progress").GetComponent<Image>();
        time = transform.Find("timeBg/mask").GetComponent<Image>();
		progress = transform.Find("ProgressBG/Progress").GetComponent<Image>();
		tipObj = transform.Find("tip").gameObject;
		dogTran = transform.Find("dog").transform;
		dogPos = dogTran.localPosition;
		tipPos = transform.Find("tipPos").transform.localPosition;
		img = transform.Find("Image").GetComponent<Image>();
        xjText = transform.Find("Text").GetComponent<XJText>();
		settingBtn = transform.Find("Button_setting").GetComponent<Button>();
		fireObj = transform.Find("UI_Fire").gameObject;
        Text noiseText = transform.Find("noiseBg/text").GetComponent<Text>();
        GameObject noiseImg = transform.Find("noiseBg/image").gameObject;

        noiseShakeAni = transform.Find("noiseBg").GetComponent<DOTweenAnimation>();
        noiseScaleAni = transform.Find("timeBg").GetComponent<DOTweenAnimation>();
        isOnce = false;
        isMove = false;
        // Chinese shows the image label for the noise meter; every other language shows the
        // localized text instead.
        switch (LTLocalization.LanguageType)
        {
            case LanguageType.CN:
                noiseImg.SetActive(true);
                noiseText.gameObject.SetActive(false);
                break;

            default:
                noiseImg.SetActive(false);
                noiseText.gameObject.SetActive(true);
                break;
        }
        noiseText.text = LTLocalization.GetText("7");

                stopTime = false;

                // A stage Time of -1 means no countdown: CountDown is never scheduled and the
                // timer image keeps its fill.
                if (GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].Time != -1)
                {
                    coolTime = GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].Time;

                    // With no delay the first tick comes at once, so a stage Time of 60 shows 59
                    // immediately and reaches zero on the sixtieth call.
                    InvokeRepeating("CountDown", 0f, 1f);
                }

                pauseBtn.onClick.AddListener(OnClickButtonPause);
        settingBtn.onClick.AddListener(OnClickButtonSetting);

        // Per-stage HUD changes: 1007 hides the noise meter, 1008 and 1009 also start the dog
        // loop, and 1010 in chapter two hides both the noise meter and the timer.
        if (GunBloodGameData.Instance.currentChapterId == "1")
        {
            switch (GunBloodGameData.Instance.currentStageId)
            {
                case "1007":
                    noise.transform.parent.gameObject.SetActive(false);
                    break;

                case "1008":
                case "1009":
                    // Started by name so that StopDogAppear can stop it with StopCoroutine under
                    // the same name.
                    StartCoroutine("DogAppear");
                    noise.transform.parent.gameObject.SetActive(false);
                    break;
            }
        }
        else if (GunBloodGameData.Instance.currentChapterId == "2")
        {
            switch (GunBloodGameData.Instance.currentStageId)
            {
                case "1010":
                    noise.transform.parent.gameObject.SetActive(false);
                    time.transform.parent.gameObject.SetActive(false);
                    break;
            }
        }
    }

    void OnClickButtonPause()
    {
        AudioManager.Instance.PlayTone("UI_Click");
        Singleton<ContextManager>.Instance.Push(new PauseContext());
    }

    void OnClickButtonSetting()
    {
        AudioManager.Instance.PlayTone("UI_Click");
        Singleton<ContextManager>.Instance.Push(new SettingViewContext());
    }

    public override void OnEnter(BaseContext context)
    {
        base.OnEnter(context);
    }

    public override void OnExit(BaseContext context)
    {
        base.OnExit(context);
    }

    public override void OnPause(BaseContext context)
    {
        base.OnPause(context);
    }

    public override void OnResume(BaseContext context)
    {
        base.OnResume(context);
    }

    /// <summary>
    /// Example with a stage Time of 40: after 30 calls coolTime is 10 and the fill is 0.25, so the
    /// scale animation restarts; at 0 the fill is 0 and FailView runs.
    /// </summary>
    void CountDown()
    {
        if (stopTime)
        {
            return;
        }
        coolTime--;
        if (coolTime <= 0)
        {
            time.fillAmount = (float)coolTime / (float)GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].Time;
            FailView();
        }
        else
        {
            time.fillAmount = (float)coolTime / (float)GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].Time;
            if(time.fillAmount <= 0.25f && !isOnce)
            {
                noiseScaleAni.DORestart();
                isOnce = true;
            }
        }
    }

    /// <summary>
    /// Skipped while TimeManager reports a pause, so the fire effect and the dog check freeze with
    /// the game.
    /// </summary>
    void Update()
    {
        if (TimeManager.Instance.IsPaused)
        {
            return;
        }
        if (GunBloodGameData.Instance.MainPlayerNew.isBreaking == true)
        {
            fireObj.SetActive(true);
        }
        else
        {
            fireObj.SetActive(false);
        }

        // Both flags hold on every frame of the catch, so the dog flag is cleared to start one
        // PushFail.
        if (GunBloodGameData.Instance.MainPlayerNew.isBreaking == true && dogComming == true)
        {
            StartCoroutine(PushFail());
            dogComming = false;
        }
    }

    void OnGameWin(System.Object sender, System.EventArgs e)
    {
        if (GunBloodGameData.Instance.currentGameMode == GameMode.Mission)
        {
            stopTime = true;
        }
    }

    /// <summary>
    /// Pushes the fail screen only when the fight manager has not already marked success.
    /// </summary>
    void FailView()
    {
        if (FightSceneManager.Instance.succesOrFail == false)
        {
            Singleton<ContextManager>.Instance.Push(new FailContext());
        }
    }

    /// <summary>
    /// Locks touch input and plays the player6 animation, then waits one second before the fail
    /// screen; nothing happens if the fight already succeeded.
    /// </summary>
    IEnumerator PushFail()
    {
        if (FightSceneManager.Instance.succesOrFail == false)
        {
            GunBloodGameData.Instance.MainPlayerNew.stopTouch = true;
            GunBloodGameData.Instance.MainPlayerNew.sa.AnimationName = "player6";
            yield return Yielders.GetWaitForSeconds(1f);
            Singleton<ContextManager>.Instance.Push(new FailContext());
        }
    }

    /// <summary>
    /// Each pass waits 3 s, then rolls 1 to 99: 60 of those 99 values start the tip, and the rest
    /// restart the loop by name. After the one-second tip shake, Fail opens the danger window and
    /// the dog walks to the tip position over 1.5 s, barks and hands over to DisplayTip.
    /// </summary>
    IEnumerator DogAppear()
    {
        yield return Yielders.GetWaitForSeconds(3f);
        int tempRd = Random.Range(1,100);
        if(tempRd <= 60)
        {
            tipObj.SetActive(true);
            tipObj.transform.DOShakeRotation(1f, 90f, 10, 90f, true).OnComplete(() =>
            {
                tipObj.SetActive(false);
                StartCoroutine(Fail());
                if(isMove)
                {
                    return;
                }
                dogTran.DOLocalMove(tipPos, 1.5f, false).OnComplete(() =>
                   {
                       AudioManager.Instance.PlayTone("Dog");
                       StartCoroutine(DisplayTip());
                   });
            });
        }
        else
        {
            StartCoroutine("DogAppear");
        }
    }

    /// <summary>
    /// Keeps the dog at the tip for one second, closes the danger window, walks the dog back to its
    /// start over 2 s and then starts the next DogAppear round.
    /// </summary>
    IEnumerator DisplayTip()
    {
        yield return new WaitForSeconds(1f);
        dogComming = false;
        dogTran.DOLocalMove(dogPos, 2f, false).OnComplete(() =>
        {
            StartCoroutine("DogAppear");
        });
    }

    /// <summary>
    /// Opens the danger window half a second after the tip shake ends.
    /// </summary>
    IEnumerator Fail()
    {
        yield return new WaitForSeconds(0.5f);
        dogComming = true;
    }

    /// <summary>
    /// Stops further dog rounds: pauses any tween on the dog and stops coroutines started under the
    /// name DogAppear.
    /// </summary>
    public void StopDogAppear()
    {
        isMove = true;
        dogTran.DOPause();

        StopCoroutine("DogAppear");
    }
}
