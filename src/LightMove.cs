/*
 * Moves this object along its local Y axis between -3.9 and -1.96, pausing a random 2.1–3.1 s at
 * each end, and fails the stage when something collides with it. Start picks the first direction
 * at random. Each tween's OnComplete starts the coroutine that waits and then tweens the other
 * way, so MoveToUP and MoveToDown hand off to each other with no end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class LightMove : MonoBehaviour {

    public float speed;
    float random;
    private float upPosY = -1.96f;
    private float downPosY = -3.9f;
    // Use this for initialization
    void Start () {
        random = Random.Range(downPosY, upPosY);

        // The integer overload of Random.Range excludes its upper bound, so P is 1 or 2 with equal
        // odds.
        int P = Random.Range(1, 3);
        if (P == 1)
        {
            // The duration is the full 1.94-unit span divided by speed (speed 1.94 gives 1 s),
            // even when the start point lies inside the span. Speed must be above zero for the
            // duration to be finite.
            transform.DOLocalMoveY(upPosY, Mathf.Abs(downPosY - upPosY) / speed, false).SetEase(Ease.Linear).OnComplete(delegate () { StartCoroutine(MoveToUP()); });
        }
        else
        {
            transform.DOLocalMoveY(downPosY, Mathf.Abs(downPosY - upPosY) / speed, false).SetEase(Ease.Linear).OnComplete(delegate () { StartCoroutine(MoveToDown()); });
        }
    }
    IEnumerator MoveToDown()
    {

        float pauseTime = Random.Range(2.1f, 3.1f);
        yield return Yielders.GetWaitForSeconds(pauseTime);
        transform.DOLocalMoveY(upPosY, Mathf.Abs(downPosY - upPosY) / speed, false).SetEase(Ease.Linear).OnComplete(delegate () { StartCoroutine(MoveToUP()); });
    }
    IEnumerator MoveToUP()
    {
        float pauseTime = Random.Range(2.1f, 3.1f);
        yield return Yielders.GetWaitForSeconds(pauseTime);
        transform.DOLocalMoveY(downPosY, Mathf.Abs(downPosY - upPosY) / speed, false).SetEase(Ease.Linear).OnComplete(delegate () { StartCoroutine(MoveToDown()); });
    }
    void OnCollisionEnter2D(Collision2D other)
    {
        StartCoroutine(PushFailAni());
    }
    /// <summary>
    /// Blocks touch input and switches the player to the player6 animation, then pushes FailContext
    /// one second later.
    /// </summary>
    IEnumerator PushFailAni()
    {
        GunBloodGameData.Instance.MainPlayerNew.stopTouch = true;
        GunBloodGameData.Instance.MainPlayerNew.sa.AnimationName = "player6";

        yield return Yielders.GetWaitForSeconds(1.0f);
        ContextManager.Instance.Push(new FailContext());
    }
}
