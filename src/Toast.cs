/*
 * A popup view that shows a message using one of five entrance styles. OnEnter calls Init, which
 * reads the text and style from the ToastContext singleton and hides the tip. OnEnter then starts
 * the routine for the chosen style: NONE shows the tip at once; FADE, DIGITAL and SCROLL animate
 * the BG child and then show the tip; JUMP bounces the whole view and pops its context after two
 * seconds. Exiting destroys the view object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;

public class Toast : BaseView {

	public Text content;
	public ToastStyle toastStyle;
	public Text tip;
	/// <summary>
	/// 静态显示逻辑
	/// </summary>
	public void Show(string content, ToastStyle toastStyle)
	{
		// Replaces the top context with a new ToastContext carrying the same text and style.
		this.content.text = content;
		this.toastStyle = toastStyle;
		ContextManager.Instance.Pop ();
		ContextManager.Instance.Push (new ToastContext(content,toastStyle));
	}

	public void Show (string content)
	{
		this.content.text = content;
	}

	private void NormalToast()
	{
		tip.gameObject.SetActive (true);
	}

	private void JumpToast()
	{
		StartCoroutine("JumpToastAnim");
	}

	private void FadeToast()
	{
		StartCoroutine("FadeToastAnim");
	}

	private void DigitalToast()
	{
		StartCoroutine("DigitalToastAnim");
	}

	private void ScrollToast()
	{
		StartCoroutine("ScrollToastAnim");
	}

	IEnumerator ScrollToastAnim()
	{
		float lerpScaleX = 0;
		Transform bg = transform.Find ("BG");
		while(Mathf.Abs(lerpScaleX - 1f) > 0.01f)
		{
			// Each frame closes half the gap to 1 (0.5, 0.75, 0.875, …), which stops within 0.01
			// after seven frames.
			lerpScaleX = Mathf.Lerp(lerpScaleX, 1f, 0.5f);
			bg.localScale = new Vector3(lerpScaleX, 1f, 1f);
			yield return null;
		}

		tip.gameObject.SetActive (true);
	}

	IEnumerator DigitalToastAnim()
	{
		float lerpScaleY = 0;
		Transform bg = transform.Find ("BG");
		while(Mathf.Abs(lerpScaleY - 1f) > 0.01f)
		{
			lerpScaleY = Mathf.Lerp(lerpScaleY, 1f, 0.5f);
			bg.localScale = new Vector3(1f, lerpScaleY, 1f);
			yield return null;
		}
		tip.gameObject.SetActive (true);
	}

	IEnumerator FadeToastAnim()
	{
		float lerpAlpha = 0;
		Image bg = transform.Find ("BG").GetComponent<Image>();
		// The BG's own alpha is the target, and the fade starts from fully transparent; if that
		// alpha is within 0.01 of zero, the loop does not run.
		float finalAlpha = bg.color.a;
		while(Mathf.Abs(lerpAlpha - finalAlpha) > 0.01f)
		{
			// Each frame covers 30% of the remaining gap to the target alpha.
			lerpAlpha = Mathf.Lerp(lerpAlpha, finalAlpha, 0.3f);
			bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, lerpAlpha);
			yield return null;
		}
		tip.gameObject.SetActive (true);
	}

	IEnumerator JumpToastAnim()
	{
		float lerpScale = 0.5f;
		while(Mathf.Abs(lerpScale - 1.1f) > 0.01f)
		{
			lerpScale = Mathf.Lerp(lerpScale, 1.1f, 0.5f);
			transform.localScale = Vector3.one * lerpScale;
			yield return null;
		}
		while(Mathf.Abs(lerpScale - 1f) > 0.01f)
		{
			lerpScale = Mathf.Lerp(lerpScale, 1f, 0.7f);
			transform.localScale = Vector3.one * lerpScale;
			yield return null;
		}
		lerpScale = 1f;
		transform.localScale = Vector3.one * lerpScale;
		// JUMP is the only style here that pops its own context; the other routines leave it open.
		yield return new WaitForSeconds (2f);
		ContextManager.Instance.Pop ();
	}

	public override void OnEnter (BaseContext context)
	{
		base.OnEnter (context);
		gameObject.SetActive (true);
		Init ();
		// A value outside the five cases starts no routine and leaves the tip hidden.
		switch (toastStyle)
		{
		case ToastStyle.NONE:
			NormalToast ();
			break;
		case ToastStyle.JUMP:
			JumpToast ();
			break;
		case ToastStyle.FADE:
			FadeToast ();
			break;
		case ToastStyle.DIGITAL:
			DigitalToast ();
			break;
		case ToastStyle.SCROLL:
			ScrollToast ();
			break;
		}
	}

	public override void OnExit (BaseContext context)
	{
		base.OnExit (context);
		// The view object is destroyed on exit rather than hidden.
		Destroy (gameObject);
	}

	public override void OnPause (BaseContext context)
	{
		base.OnPause (context);

	}

	public override void OnResume (BaseContext context)
	{
		base.OnResume (context);
	}

	public override void InitOnce (BaseContext context)
	{
		base.InitOnce (context);
	}

	private void Init()
	{
		content.text = ToastContext.Instance.content;
		toastStyle = ToastContext.Instance.toastStyle;
		// Hides the tip so that the style routines can reveal it when they finish.
		if (tip != null) 
		{
			tip.gameObject.SetActive (false);
		}

	}
}
