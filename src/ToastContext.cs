/*
 * Carries a toast's text and style for the Toast view prefab. Each constructor call replaces the
 * static Instance that Toast.Init reads.
 */
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;

public class ToastContext : BaseContext 
{
	public static ToastContext Instance;
	public string content;
	public ToastStyle toastStyle;
	public ToastContext (string content, ToastStyle toastStyle)
	: base(new UIType("View/Common/Toast"))
	{
		Instance = this;
		this.content = content;
		this.toastStyle = toastStyle;
	}
}
