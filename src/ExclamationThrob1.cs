/*
 * Same as ExclamationThrob, except disabling resets the scale to -0.5, which mirrors the object on
 * every axis.
 */
using UnityEngine;
using DG.Tweening;
public class ExclamationThrob1 : MonoBehaviour {

	void OnEnable()
	{
		transform.GetComponent<DOTweenAnimation> ().DORestart (false);

	}

	void OnDisable()
	{
		transform.localScale=Vector3.one*(-0.5f);
	}

	public void OnComplete()
	{
		gameObject.SetActive (false);
	}
}
