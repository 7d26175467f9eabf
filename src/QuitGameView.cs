/*
 * Shows the quit confirmation dialog. Its static Instance is non-null only while it is enabled,
 * which lets HomeSceneView avoid pushing a second copy. InitOnce picks image-based art for Chinese
 * and localized text for every other language. Confirm kills the current process and cancel pops
 * the dialog. Entering the dialog requests an interstitial ad for the GameEnd position, and
 * exiting only deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;

/// <summary>
/// 退出游戏
/// </summary>
public class QuitGameView : BaseView
{
    /// <summary>
    /// Cleared in OnDisable, so after OnExit deactivates the dialog the Escape key can open it
    /// again.
    /// </summary>
    public static QuitGameView Instance;

    private Button quitYes, quitNo;
    private Text describe;
    private Text quitYesText, quitNoText;

    void OnEnable()
    {
        Instance = this;
    }
    void OnDisable()
    {
        Instance = null;
    }

    public override void InitOnce(BaseContext context)
    {
        base.InitOnce(context);

        quitYes = transform.Find("bg/confirm").GetComponent<Button>();
        quitNo = transform.Find("bg/cancel").GetComponent<Button>();
        describe = transform.Find("bg/Text").GetComponent<Text>();
        quitYesText = transform.Find("bg/confirm/Text").GetComponent<Text>();
        quitNoText = transform.Find("bg/cancel/Text").GetComponent<Text>();

        GameObject confirmImage = transform.Find("bg/confirm/image").gameObject;
        GameObject cancelImage = transform.Find("bg/cancel/image").gameObject;
        GameObject titleImage = transform.Find("bg/title").gameObject;
        // Chinese shows the title and button images and hides the three text labels; every other
        // language does the reverse.
        switch (LTLocalization.LanguageType)
        {
            case LanguageType.Chinese:
                titleImage.SetActive(true);
                confirmImage.SetActive(true);
                cancelImage.SetActive(true);
                describe.gameObject.SetActive(false);
                quitYesText.gameObject.SetActive(false);
                quitNoText.gameObject.SetActive(false);
                break;
            default:
                titleImage.SetActive(false);
                confirmImage.SetActive(false);
                cancelImage.SetActive(false);
                describe.gameObject.SetActive(true);
                quitYesText.gameObject.SetActive(true);
                quitNoText.gameObject.SetActive(true);
                break;
        }

        // Labels are filled in for every language, even when they stay hidden.
        describe.text = LTLocalization.GetText("17");
        quitYesText.text = LTLocalization.GetText("1018");
        quitNoText.text = LTLocalization.GetText("1019");

        //确认退出
        quitYes.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayTone("UI_Click");
            // Kill ends the process at once, so Unity's normal quit callbacks do not run.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        });
        //取消退出
        quitNo.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayTone("UI_Click");
            Singleton<ContextManager>.Instance.Pop();
        });
    }

    public override void OnEnter(BaseContext context)
    {
        base.OnEnter(context);
        this.gameObject.SetActive(true);
        // The ad is requested each time the dialog is entered, not once per view.
        PluginManager.Instance.RequestInterstitial(AdsPosition.GameEnd);

    }

    public override void OnExit(BaseContext context)
    {
        base.OnExit(context);
        // Only deactivates the dialog; the object stays alive for reuse.
        this.gameObject.SetActive(false);

    }

    public override void OnPause(BaseContext context)
    {
        base.OnPause(context);

    }

    public override void OnResume(BaseContext context)
    {
        base.OnResume(context);

    }

}
