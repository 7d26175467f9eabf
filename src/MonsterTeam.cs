/*
 * Runs a single round of a spawned group. Init records the position and waits 1-3 s. MoveTagret
 * walks to a random local x from -2 to 1, plays "player" once, and after 0.77 s MoveOriginal walks
 * back. The group then destroys itself and re-enables and re-initialises
 * GunBloodGameData.Instance.policeman, which hands control back to the patrol.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZendaRa;
using DG.Tweening;
using Object = UnityEngine.Object;
using Spine;
using Spine.Unity;

public class MonsterTeam : MonoBehaviour
{

    public virtual Transform Skeleton { get; set; }

    public SkeletonAnimation ani;
    Vector3 originalPos;           // 原始位置
    Vector3 targetPos;             // 目标位置
    public float moveSpeed ;       // 移动速度
    private bool isMoving;          // 是否正在移动
    private bool goOrBack;          // 是否往返
    private bool isLooking;          // 是否正在看

    public void Init()
    {
        Skeleton = transform.Find("Skeleton");
        ani = Skeleton.GetComponent<SkeletonAnimation>();
        // 记录物体的原始位置
        originalPos = transform.position;
        int s = UnityEngine.Random.Range(1, 4);
        StartCoroutine(MoveTagret(s));
    }



    // 移动到目标点并返回
    private IEnumerator MoveTagret(int s)
    {
        goOrBack = true;


        // Integer Range(-2, 2) gives -2, -1, 0 or 1.
        int targetX = UnityEngine.Random.Range(-2, 2);

        // 计算目标位置
        targetPos = new Vector3(targetX, transform.position.y, transform.position.z);

        yield return new WaitForSeconds(s);



        ani.loop = true;
        // 移动到目标位置
        ani.AnimationName = "walk";
        SwitchDirection(-1);
        // For example, originalPos.x 5.6, target -2 and moveSpeed 2 give a 3.8 s linear tween.
        transform.DOLocalMoveX(targetPos.x, Mathf.Abs(originalPos.x - targetPos.x) / moveSpeed).SetEase(Ease.Linear).OnComplete(() => {
            ani.loop = false;
            ani.AnimationName = "player";
            isLooking = true;
            StartCoroutine(MoveOriginal(0.77f));
        });


    }

    // 从目标点回到原位置
    private IEnumerator MoveOriginal(float s)
    {
        yield return new WaitForSeconds(s);
        goOrBack = false;
        isLooking = false;


        // 后移回到原始位置
        ani.loop = true;
        ani.AnimationName = "walk";
        // Each leg flips the skeleton once, so facing alternates between the two walks.
        SwitchDirection(-1);
        transform.DOLocalMoveX(originalPos.x, Mathf.Abs(originalPos.x - targetPos.x) / moveSpeed).SetEase(Ease.Linear).OnComplete(() =>
        {
            // Destroy takes effect after this frame, so the policeman lines that follow still run.
            Destroy(this.gameObject);
            GunBloodGameData.Instance.policeman.transform.gameObject.SetActive(true);
            GunBloodGameData.Instance.policeman.Init();
        });
    }





    public void SwitchDirection(int direction)
    {
        Skeleton.localScale = new Vector3(Skeleton.localScale.x * direction, Skeleton.localScale.y, 1f);
    }

    public void StopMove()
    {
        transform.DOPause();
        StopAllCoroutines();
    }
}
