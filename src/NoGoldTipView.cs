/*
 * Shows a gold-shortage prompt whose texts come from localization keys. Confirm pushes the coin
 * purchase screen and cancel pops this prompt. When the purchase screen is removed, OnResume pops
 * the prompt as well, so both close together. OnExit destroys the prompt's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;

/// <summary>
/// 金币不足提示
/// </summary>
public class NoGoldTipView : BaseView
{
    private Button quitYes, quitNo;
    private Text describe;
    private Text quitYesText, quitNoText;

    public override void InitOnce(BaseContext context)
    {
        base.InitOnce(context);

        quitYes = transform.Find("bg/confirm").GetComponent<Button>();
        quitNo = transform.Find("bg/cancel").GetComponent<Button>();
        describe = transform.Find("bg/Text").GetComponent<Text>();
        quitYesText = transform.Find("bg/confirm/Text").GetComponent<Text>();
        quitNoText = transform.Find("bg/cancel/Text").GetComponent<Text>();

        // Uses the same localization keys as the quit dialog.
        describe.text = LTLocalization.GetText("17");
        quitYesText.text = LTLocalization.GetText("1018");
        quitNoText.text = LTLocalization.GetText("1019");

        //购买金币
        quitYes.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayTone("UI_Click");
            Singleton<ContextManager>.Instance.Push(new BuyCoinContext());
        });
        //返回
        quitNo.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayTone("UI_Click");
            Singleton<ContextManager>.Instance.Pop();
        });
    }

    public override void OnEnter(BaseContext context)
    {
        base.OnEnter(context);
        gameObject.SetActive(true);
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
        // Runs when a window above, such as the purchase screen, is popped, so this prompt closes
        // right after it.
        Singleton<ContextManager>.Instance.Pop();
    }

}
