/*
 * Shows a localized tip dialog whose settings come from the shared CommonTipContext singleton,
 * which must be filled in before this view is entered. InitOnce finds child components by path,
 * wires the button handlers and sets the two button captions. OnEnter then shows either the
 * confirm button or the ad button based on the context's isWatchAds flag, chooses a font for the
 * language, and fills in the message from the context's textKey. Cancel and the ad callback pop
 * the context stack. Confirm may push a stats context or a coin-buying context, depending on the
 * context flags.
 */
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;
using DG.Tweening;

public class CommonTipView : BaseView
{
	private Text describeText;
	private Text cancelText;
	private Text confirmText;
	private Button cancelBtn;
	private Button confirmBtn;
	private ButtonWatchAds watchAdsBtn;
	public override void InitOnce(BaseContext context)
	{
		base.InitOnce(context);
		// The paths are relative to this view; if a child is renamed, Find returns null and the
		// GetComponent call throws.
		describeText = transform.Find("bg/bg/decribe").GetComponent<Text>();
		cancelBtn = transform.Find("bg/Button_cancel").GetComponent<Button>();
		confirmBtn = transform.Find("bg/Button_confirm").GetComponent<Button>();
		cancelText = transform.Find("bg/Button_cancel/Text (1)").GetComponent<Text>();
		confirmText = transform.Find("bg/Button_confirm/Text (1)").GetComponent<Text>();
		watchAdsBtn = transform.Find("bg/Button_ads").GetComponent<ButtonWatchAds>();
		AddListener();
		cancelText.text = LTLocalization.GetText("1019");
		confirmText.text = LTLocalization.GetText("1018");
	}
	public override void OnEnter(BaseContext context)
	{
		base.OnEnter(context);
		gameObject.SetActive(true);
		// The ad button and the confirm button share a slot, so exactly one of them is visible for
		// each entry.
		if(CommonTipContext.Instance.isWatchAds){
			confirmBtn.gameObject.SetActive(false);
			watchAdsBtn.gameObject.SetActive(true);
		}else{
			confirmBtn.gameObject.SetActive(true);
			watchAdsBtn.gameObject.SetActive(false);
		}
		
		// Any language other than CN or EN keeps the font the text already had.
		switch (LTLocalization.LanguageType)
		{
		case LanguageType.CN:
			describeText.font =Resources.Load<Font>("fonts/汉仪粗圆简");
			break;
		case LanguageType.EN:
			describeText.font = Resources.Load<Font>("fonts/Berlin Sans FB Demi");
			break;
		}
		describeText.text=LTLocalization.GetText(CommonTipContext.Instance.textKey);
	}
	public override void OnPause(BaseContext context)
	{
		base.OnPause(context);
		gameObject.SetActive(false);
	}
	public override void OnExit(BaseContext context)
	{
		base.OnExit(context);
		gameObject.SetActive(false);
	}
	public override void OnResume(BaseContext context)
	{
		base.OnResume(context);
		gameObject.SetActive(true);
		// Resuming pops the context stack straight away, so coming back to this tip from a context
		// it pushed closes the tip too.
		ContextManager.Instance.Pop ();
	}
	private void GetElements()
	{
	}
	private void AddListener()
	{
		confirmBtn.onClick.AddListener(OnClickConfirm);
		cancelBtn.onClick.AddListener(OnClickClose);
		watchAdsBtn.Init("1018", WatchAdsReturn);
	}
	private void WatchAdsReturn()
	{
		ContextManager.Instance.Pop ();
	}
	private void OnClickConfirm()
	{
		AudioManager.Instance.PlayTone("UI_Click");
		// The two flags are checked independently; if both are set, both contexts are pushed in
		// this order.
		if(CommonTipContext.Instance.isEndlessAccounts){
			ContextManager.Instance.Push(new StatsContext());
		}

		if (CommonTipContext.Instance.isBuyDiamond) {
			ContextManager.Instance.Push(new BuyCoinContext());
		}
	}
	private void OnClickClose()
	{
		AudioManager.Instance.PlayTone("UI_Click");
		ContextManager.Instance.Pop();
	}

}
