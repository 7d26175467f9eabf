/*
 * Replays the DOTween animation on enable, deactivates when it completes, and resets to half
 * scale.
 */
using UnityEngine;
using DG.Tweening;
public class ExclamationThrob : MonoBehaviour {

	void OnEnable()
	{
		transform.GetComponent<DOTweenAnimation> ().DORestart (false);

	}

	void OnDisable()
	{
		transform.localScale=Vector3.one*0.5f;
	}

	public void OnComplete()
	{
		gameObject.SetActive (false);
	}
}
