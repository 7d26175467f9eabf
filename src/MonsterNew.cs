/*
 * Drives one enemy whose behaviour depends on GunBloodGameData.Instance.currentStageId, which
 * Init, Update and the coroutines each read again. In stages 1001-1005 Init starts a patrol loop.
 * MoveTagret waits, then tweens x out to a random point and pauses there. MoveOriginal, or
 * MoveOriginal1 after a detour, tweens back and then either starts the next round or hides this
 * object and spawns a MonsterTeam. Meanwhile Update checks MainPlayerNew.isBreaking against the
 * goOrBack and isLooking flags and fails the level through PushFail. Stage 1006 fails on a noise
 * threshold, and stages 1010-1012 run a rightward chase that fails on contact in 1010.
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


public class MonsterNew : MonoBehaviour
{

    /// <summary>
    /// Child transform holding the Spine skeleton. SwitchDirection flips only this child's scale,
    /// so the root transform's own right axis, used by Translate in Update, never changes.
    /// </summary>
    public virtual Transform Skeleton { get; set; }

    public SkeletonAnimation ani;
    /// <summary>
    /// Return point for every patrol leg. Init records it as a world position, but the tweens use
    /// its x as a local x target.
    /// </summary>
    Vector3 originalPos;           // 原始位置
    Vector3 targetPos;             // 目标位置
    /// <summary>
    /// Detour point used only by the d == 1 branch in stages 1004 and 1005, with x between 2.3 and
    /// 3.
    /// </summary>
    Vector3 targetPos1;             // 目标位置
    /// <summary>
    /// In the patrol stages it is the divisor of every tween duration. In stages 1010-1012 it is
    /// the speed in units per second. Update sets it to 0 on a fail and to 0.5 in the slow band,
    /// and recoverSpeed sets it to 2.
    /// </summary>
    public float moveSpeed ;       // 移动速度
    private bool isMoving;          // 是否正在移动
    /// <summary>
    /// True from the start of MoveTagret until MoveOriginal's 3 s wait ends. This covers the
    /// initial delay, the outbound walk and the pause at the target.
    /// </summary>
    private bool goOrBack;          // 是否往返
    /// <summary>
    /// True only while the monster stands idle at the target or at the detour point, waiting out
    /// the 3 s before walking back.
    /// </summary>
    private bool isLooking;          // 是否正在看
    /// <summary>
    /// Set by MoveOriginal and cleared by the next MoveTagret. Update combines it with
    /// isDisplayExclamationPoint to show the tip on the way home.
    /// </summary>
    private bool goHome;          // 是否正在回家

    /// <summary>
    /// Stage 1006 threshold, copied from the stage data in Init and compared with the player's
    /// noise every frame.
    /// </summary>
    private float noise;

    private Rigidbody2D rd2d;


    private GameObject exclamObj;
    private GameObject exclamObj1;

    // 是否失败
    private bool isFail;

    /// <summary>
    /// True only when the 1004/1005 return took the detour branch (d == 1); false when it went
    /// straight home.
    /// </summary>
    private bool isDisplayExclamationPoint;

    /// <summary>
    /// Must run before Update has anything to work with. Transform.Find returns null for a missing
    /// child named "Skeleton", "tip" or "tip1", and the following member access then throws.
    /// </summary>
    public void Init()
    {
        Skeleton = transform.Find("Skeleton");
        rd2d = GetComponent<Rigidbody2D>();
        ani = Skeleton.GetComponent<SkeletonAnimation>();
        exclamObj = transform.Find("tip").gameObject;
        exclamObj1 = transform.Find("tip1").gameObject;

        isFail = false;
        // 记录物体的原始位置
        originalPos = transform.position;

        string nowStage = GunBloodGameData.Instance.currentStageId;
        switch (nowStage)
        {
            case "1001":
                // A static body is not moved by gravity or forces, so only the DOTween x tweens
                // move the monster.
                rd2d.bodyType = RigidbodyType2D.Static;
                // Integer Range excludes its upper bound, so the start delay s is 1, 2 or 3
                // seconds.
                int s = UnityEngine.Random.Range(1, 4);

                // With a stage Noise threshold of 0 or less, no coroutine starts and the monster
                // stays idle at its spawn point.
                if (GameData.Instance.stageDataDictionary[nowStage].Noise > 0)
                {
                    // If the player's noise already meets the threshold, the patrol starts after 0
                    // s instead of the random delay. For example, with threshold 5 and noise 5,
                    // MoveTagret(0) runs.
                    if (GunBloodGameData.Instance.noise >= GameData.Instance.stageDataDictionary[nowStage].Noise)
                    {
                        StartCoroutine(MoveTagret(0));
                    }
                    else
                    {
                        StartCoroutine(MoveTagret(s));
                    }
                }
                
                break;
            // Stages 1002 to 1005 repeat the 1001 setup exactly, each with its own random delay.
            case "1002":
                rd2d.bodyType = RigidbodyType2D.Static;
                int s1 = UnityEngine.Random.Range(1, 4);

                if (GameData.Instance.stageDataDictionary[nowStage].Noise > 0)
                {
                    if (GunBloodGameData.Instance.noise >= GameData.Instance.stageDataDictionary[nowStage].Noise)
                    {
                        StartCoroutine(MoveTagret(0));
                    }
                    else
                    {
                        StartCoroutine(MoveTagret(s1));
                    }
                }

                break;
            case "1003":
                rd2d.bodyType = RigidbodyType2D.Static;
                int s2 = UnityEngine.Random.Range(1, 4);

                if (GameData.Instance.stageDataDictionary[nowStage].Noise > 0)
                {
                    if (GunBloodGameData.Instance.noise >= GameData.Instance.stageDataDictionary[nowStage].Noise)
                    {
                        StartCoroutine(MoveTagret(0));
                    }
                    else
                    {
                        StartCoroutine(MoveTagret(s2));
                    }
                }

                break;
            case "1004":
                rd2d.bodyType = RigidbodyType2D.Static;
                int s3 = UnityEngine.Random.Range(1, 4);

                if (GameData.Instance.stageDataDictionary[nowStage].Noise > 0)
                {
                    if (GunBloodGameData.Instance.noise >= GameData.Instance.stageDataDictionary[nowStage].Noise)
                    {
                        StartCoroutine(MoveTagret(0));
                    }
                    else
                    {
                        StartCoroutine(MoveTagret(s3));
                    }
                }

                break;
            case "1005":
                rd2d.bodyType = RigidbodyType2D.Static;
                int s4 = UnityEngine.Random.Range(1, 4);

                if (GameData.Instance.stageDataDictionary[nowStage].Noise > 0)
                {
                    if (GunBloodGameData.Instance.noise >= GameData.Instance.stageDataDictionary[nowStage].Noise)
                    {
                        StartCoroutine(MoveTagret(0));
                    }
                    else
                    {
                        StartCoroutine(MoveTagret(s4));
                    }
                }

                break;
            case "1006":
                // Stage 1006 does no patrol. The monster loops "sleep2", and Update only watches
                // the cached noise threshold.
                ani.loop = true;
                ani.AnimationName = "sleep2";
                noise=GameData.Instance.stageDataDictionary[nowStage].Noise;
                break;
            case "1010":
                {
                    // In the chase stages the skeleton is flipped once, and Update then moves the
                    // root transform along its local +x with "run" looping.
                    SwitchDirection(-1);
                    ani.loop = true;
                    ani.AnimationName = "run";
                }
                break;
            case "1011":
                {
                    SwitchDirection(-1);
                    ani.loop = true;
                    ani.AnimationName = "run";
                }
                break;
            case "1012":
                {
                    SwitchDirection(-1);
                    ani.loop = true;
                    ani.AnimationName = "run";
                }
                break;
        }
        
    }



    // 移动到目标点并返回
    private IEnumerator MoveTagret(int s)
    {
        // Starting a round puts the monster back in the outbound state and clears the homeward
        // flag that the exclamation check relies on.
        goOrBack = true;
        goHome=false;


        // Integer Range(-2, 2) gives -2, -1, 0 or 1. Only x is random; y and z keep the current
        // values.
        int targetX = UnityEngine.Random.Range(-2, 2);

        // 计算目标位置
         targetPos = new Vector3(targetX, transform.position.y, transform.position.z);

        // The wait counts toward the goOrBack window, so isBreaking during the delay can still
        // fail the level if x is in Update's range.
        yield return new WaitForSeconds(s);

        // 前移运动
        ani.AnimationName = "walk";
        // Multiplying scale.x by 1 leaves the facing as it is. Only calls with -1 change it.
        SwitchDirection(1);
        // Duration is the distance from originalPos, not from the current x, divided by moveSpeed.
        // For example, originalPos.x 4, target -2 and moveSpeed 2 give a linear 3 s tween.
        transform.DOLocalMoveX(targetPos.x, Mathf.Abs(originalPos.x - targetPos.x) / moveSpeed).SetEase(Ease.Linear).OnComplete(() => {
            ani.AnimationName = "idle";
            isLooking = true;
            // The 3 s pause begins here. During it isLooking is true, so any isBreaking in Update
            // fails the level regardless of position.
            StartCoroutine(MoveOriginal(3f));
        });

        
    }

    // 从目标点回到原位置
    private IEnumerator MoveOriginal(float s)
    {
        yield return new WaitForSeconds(s);
        // After the pause the monster is homeward. This disables both of Update's isBreaking
        // checks and enables the 1004/1005 exclamation check.
        goOrBack = false;
        isLooking = false;
        goHome = true;

        ani.AnimationName = "walk";
        // This first -1 flips the facing for the walk back. The -1 on arrival flips it back, so
        // each round ends with the starting facing.
        SwitchDirection(-1);

        // 后移运动
        switch (GunBloodGameData.Instance.currentStageId)
        {
            case "1001":
            case "1002":
            case "1003":
                // Same duration rule as the outbound leg. For example, a target 3 units away at
                // moveSpeed 1.5 takes 2 s.
                transform.DOLocalMoveX(originalPos.x, Mathf.Abs(originalPos.x - targetPos.x) / moveSpeed).SetEase(Ease.Linear).OnComplete(() =>
                {
                    ani.AnimationName = "idle";
                    SwitchDirection(-1);

                    // s is the next round's delay (1-3 s). a is 1..99, so a < 80 holds for 79 of
                    // 99 values, about 80%.
                    int s = UnityEngine.Random.Range(1, 4);
                    int a = UnityEngine.Random.Range(1, 100);
                    if (GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].Noise > 0)
                    {
                        if (GunBloodGameData.Instance.noise >= GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].Noise)
                        {
                            // Meeting the noise threshold skips the dice and restarts at once with
                            // no delay.
                            transform.gameObject.SetActive(true);
                            StartCoroutine(MoveTagret(0));
                        }
                        else
                        {
                            if (a<80)
                            {
                                transform.gameObject.SetActive(true);
                                StartCoroutine(MoveTagret(s));
                            }
                            else
                            {
                                // Otherwise this monster hides and a MonsterTeam prefab is spawned
                                // at local (5.6, -0.6, 0) and 0.9 scale. It is stored as
                                // playerTeam, and this patrol loop does not resume on its own.
                                transform.gameObject.SetActive(false);
                                GameObject teamPrefab = Resources.Load("Prefab/Character/Mx-100") as GameObject;
                                MonsterTeam monsterTeam = UnityEngine.Object.Instantiate(teamPrefab).GetComponent<MonsterTeam>();
                                monsterTeam.transform.localScale = UnityEngine.Vector3.one * 0.9f;
                                monsterTeam.transform.localPosition = new Vector3(5.6f, -0.6f, 0);
                                monsterTeam.Init();
                                GunBloodGameData.Instance.playerTeam=monsterTeam;
                            }
                            
                        }
                    }
                        
                });
                break;
            case "1004":
                {
                    // Range(0, 2) gives 0 or 1, so each branch has an even chance.
                    int d = UnityEngine.Random.Range(0, 2);
                    if (d == 0)
                    {
                        isDisplayExclamationPoint = false;
                        // Branch d == 0 goes straight home exactly as in stages 1001-1003, and the
                        // exclamation tip stays off.
                        transform.DOLocalMoveX(originalPos.x, Mathf.Abs(originalPos.x - targetPos.x) / moveSpeed).SetEase(Ease.Linear).OnComplete(() =>
                        {
                            ani.AnimationName = "idle";
                            SwitchDirection(-1);

                            int s = UnityEngine.Random.Range(1, 4);
                            int a = UnityEngine.Random.Range(1, 100);
                            if (GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].Noise > 0)
                            {
                                if (GunBloodGameData.Instance.noise >= GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].Noise)
                                {
                                    transform.gameObject.SetActive(true);
                                    StartCoroutine(MoveTagret(0));
                                }
                                else
                                {
                                    if (a < 80)
                                    {
                                        transform.gameObject.SetActive(true);
                                        StartCoroutine(MoveTagret(s));
                                    }
                                    else
                                    {
                                        transform.gameObject.SetActive(false);
                                        GameObject teamPrefab = Resources.Load("Prefab/Character/Mx-100") as GameObject;
                                        MonsterTeam monsterTeam = UnityEngine.Object.Instantiate(teamPrefab).GetComponent<MonsterTeam>();
                                        monsterTeam.transform.localScale = UnityEngine.Vector3.one * 0.9f;
                                        monsterTeam.transform.localPosition = new Vector3(5.6f, -0.6f, 0);
                                        monsterTeam.Init();
                                        GunBloodGameData.Instance.playerTeam = monsterTeam;
                                    }

                                }
                            }
                        });
                    }

                    if (d == 1)
                    {
                        isDisplayExclamationPoint = true;
                        // Float Range includes both ends, so the detour x lies in 2.3 to 3. The
                        // monster keeps walking away from the target instead of turning home.
                        float b = UnityEngine.Random.Range(2.3f, 3f);
                        targetPos1 = new Vector3(b, transform.position.y, transform.position.z);
                        // This leg starts at the target, so its length is measured from
                        // targetPos.x. For example, from -2 to 2.5 at moveSpeed 1.5 it takes 3 s.
                        transform.DOLocalMoveX(targetPos1.x, Mathf.Abs(targetPos.x - targetPos1.x) / moveSpeed).SetEase(Ease.Linear).OnComplete(() => {
                            ani.AnimationName = "idle";
                            // isLooking is set again for the second 3 s pause. goOrBack stays
                            // false and goHome stays true during the detour.
                            isLooking = true;
                            StartCoroutine(MoveOriginal1(3f));
                        });
                    }

                }
                break;
            case "1005":
                {
                    // Stage 1005 repeats the 1004 choice between a direct return and the detour.
                    int d = UnityEngine.Random.Range(0, 2);
                    if (d == 0)
                    {
                        isDisplayExclamationPoint = false;
                        transform.DOLocalMoveX(originalPos.x, Mathf.Abs(originalPos.x - targetPos.x) / moveSpeed).SetEase(Ease.Linear).OnComplete(() =>
                        {
                            ani.AnimationName = "idle";
                            SwitchDirection(-1);

                            int s = UnityEngine.Random.Range(1, 4);
                            int a = UnityEngine.Random.Range(1, 100);
                            if (GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].Noise > 0)
                            {
                                if (GunBloodGameData.Instance.noise >= GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].Noise)
                                {
                                    transform.gameObject.SetActive(true);
                                    StartCoroutine(MoveTagret(0));
                                }
                                else
                                {
                                    if (a < 80)
                                    {
                                        transform.gameObject.SetActive(true);
                                        StartCoroutine(MoveTagret(s));
                                    }
                                    else
                                    {
                                        transform.gameObject.SetActive(false);
                                        GameObject teamPrefab = Resources.Load("Prefab/Character/Mx-100") as GameObject;
                                        MonsterTeam monsterTeam = UnityEngine.Object.Instantiate(teamPrefab).GetComponent<MonsterTeam>();
                                        monsterTeam.transform.localScale = UnityEngine.Vector3.one * 0.9f;
                                        monsterTeam.transform.localPosition = new Vector3(5.6f, -0.6f, 0);
                                        monsterTeam.Init();
                                        GunBloodGameData.Instance.playerTeam = monsterTeam;
                                    }

                                }
                            }
                        });
                    }

                    if (d == 1)
                    {
                        isDisplayExclamationPoint = true;
                        float b = UnityEngine.Random.Range(2.3f, 3f);
                        targetPos1 = new Vector3(b, transform.position.y, transform.position.z);
                        transform.DOLocalMoveX(targetPos1.x, Mathf.Abs(targetPos.x - targetPos1.x) / moveSpeed).SetEase(Ease.Linear).OnComplete(() => {
                            ani.AnimationName = "idle";
                            isLooking = true;
                            StartCoroutine(MoveOriginal1(3f));
                        });
                    }

                }
                break;
        }
        
    }

    // 从目标点回到原位置
    private IEnumerator MoveOriginal1(float s)
    {
        // Clears the flags the same way MoveOriginal does, but leaves goHome true. No flip happens
        // here because MoveOriginal already flipped before the detour.
        yield return new WaitForSeconds(s);
        goOrBack = false;
        isLooking = false;


        ani.AnimationName = "walk";
        // 后移运动
        transform.DOLocalMoveX(originalPos.x, Mathf.Abs(originalPos.x - targetPos1.x) / moveSpeed).SetEase(Ease.Linear).OnComplete(() => {
            ani.AnimationName = "idle";
            // This is the second flip of the round, so the monster ends facing the way it started.
            SwitchDirection(-1);

            // Applies the same threshold test and the same 79-in-99 roll as MoveOriginal to pick
            // the next round or the team spawn.
            int s = UnityEngine.Random.Range(1, 4);
            int a = UnityEngine.Random.Range(1, 100);
            if (GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].Noise > 0)
            {
                if (GunBloodGameData.Instance.noise >= GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].Noise)
                {
                    transform.gameObject.SetActive(true);
                    StartCoroutine(MoveTagret(0));
                }
                else
                {
                    if (a < 80)
                    {
                        transform.gameObject.SetActive(true);
                        StartCoroutine(MoveTagret(s));
                    }
                    else
                    {
                        transform.gameObject.SetActive(false);
                        GameObject teamPrefab = Resources.Load("Prefab/Character/Mx-100") as GameObject;
                        MonsterTeam monsterTeam = UnityEngine.Object.Instantiate(teamPrefab).GetComponent<MonsterTeam>();
                        monsterTeam.transform.localScale = UnityEngine.Vector3.one * 0.9f;
                        monsterTeam.transform.localPosition = new Vector3(5.6f, -0.6f, 0);
                        monsterTeam.Init();
                    }

                }
            }

        });
    }


    void Update()
    {
        // The stage id is read again every frame, so a change to currentStageId changes the
        // behaviour at once.
        string nowStage = GunBloodGameData.Instance.currentStageId;
        switch (nowStage)
        {
            case "1001":
                {
                    // Applies only during the outbound window, and only while the world x is
                    // strictly between -4 and 2.5. At x = 3, for example, isBreaking goes
                    // unnoticed.
                    if (GunBloodGameData.Instance.MainPlayerNew.isBreaking && goOrBack == true)
                    {
                        if (transform.position.x < 2.5f)
                        {
                            if (transform.position.x > -4f)
                            {
                                // This block repeats on every frame the conditions hold, so each
                                // such frame schedules another PushFail 1 s later.
                                Invoke("PushFail", 1f);
                                // Pauses the DOTween tweens on this transform. Coroutines keep
                                // running.
                                transform.DOPause();
                                ani.loop = false;
                                ani.AnimationName = "over";
                                exclamObj.SetActive(true);
                                exclamObj1.SetActive(true);
                            }
                        }
                    }

                    // While the monster pauses at a target, isBreaking fails the level regardless
                    // of position.
                    if (GunBloodGameData.Instance.MainPlayerNew.isBreaking && isLooking == true)
                    {
                        Invoke("PushFail", 1f);
                        ani.loop = false;
                        ani.AnimationName = "over";
                        exclamObj.SetActive(true);
                        exclamObj1.SetActive(true);
                        moveSpeed = 0;
                        // Stopping the coroutines cancels the pending MoveOriginal wait, and
                        // setting moveSpeed to 0 makes any later tween duration infinite. Invoke
                        // calls already scheduled are not cancelled.
                        StopAllCoroutines();
                    }
                }
                break;
            // Stages 1002 and 1003 use the same two checks as 1001.
            case "1002":
                {
                    if (GunBloodGameData.Instance.MainPlayerNew.isBreaking && goOrBack == true)
                    {
                        if (transform.position.x < 2.5f)
                        {
                            if (transform.position.x > -4f)
                            {
                                Invoke("PushFail", 1f);
                                transform.DOPause();
                                ani.loop = false;
                                ani.AnimationName = "over";
                                exclamObj.SetActive(true);
                                exclamObj1.SetActive(true);
                            }
                        }
                    }

                    if (GunBloodGameData.Instance.MainPlayerNew.isBreaking && isLooking == true)
                    {
                        Invoke("PushFail", 1f);
                        ani.loop = false;
                        ani.AnimationName = "over";
                        exclamObj.SetActive(true);
                        exclamObj1.SetActive(true);
                        moveSpeed = 0;
                        StopAllCoroutines();
                    }
                }
                break;
            case "1003":
                {
                    if (GunBloodGameData.Instance.MainPlayerNew.isBreaking && goOrBack == true)
                    {
                        if (transform.position.x < 2.5f)
                        {
                            if (transform.position.x > -4f)
                            {
                                Invoke("PushFail", 1f);
                                transform.DOPause();
                                ani.loop = false;
                                ani.AnimationName = "over";
                                exclamObj.SetActive(true);
                                exclamObj1.SetActive(true);
                            }
                        }
                    }

                    if (GunBloodGameData.Instance.MainPlayerNew.isBreaking && isLooking == true)
                    {
                        Invoke("PushFail", 1f);
                        ani.loop = false;
                        ani.AnimationName = "over";
                        exclamObj.SetActive(true);
                        exclamObj1.SetActive(true);
                        moveSpeed = 0;
                        StopAllCoroutines();
                    }
                }
                break;
            case "1004":
                {
                    if (GunBloodGameData.Instance.MainPlayerNew.isBreaking && goOrBack == true)
                    {
                        if (transform.position.x < 2.5f)
                        {
                            if (transform.position.x > -4f)
                            {
                                Invoke("PushFail", 1f);
                                transform.DOPause();
                                ani.loop = false;
                                ani.AnimationName = "over";
                                exclamObj.SetActive(true);
                                exclamObj1.SetActive(true);
                            }
                        }
                    }

                    if (GunBloodGameData.Instance.MainPlayerNew.isBreaking && isLooking == true)
                    {
                        Invoke("PushFail", 1f);
                        ani.loop = false;
                        ani.AnimationName = "over";
                        exclamObj.SetActive(true);
                        exclamObj1.SetActive(true);
                        moveSpeed = 0;
                        StopAllCoroutines();
                    }

                    // Shows only exclamObj, not exclamObj1, as the monster passes world x between
                    // 1 and 1.5 on a detoured return. This marks that it is heading past home
                    // toward the detour point.
                    if (goHome == true&&isDisplayExclamationPoint==true)
                    {
                        if (transform.position.x > 1f)
                        {
                            if (transform.position.x < 1.5f)
                            {
                                exclamObj.SetActive(true);
                            }
                        } 
                    }
                }
                break;
            case "1005":
                {
                    if (GunBloodGameData.Instance.MainPlayerNew.isBreaking && goOrBack == true)
                    {
                        if (transform.position.x < 2.5f)
                        {
                            if (transform.position.x > -4f)
                            {
                                Invoke("PushFail", 1f);
                                transform.DOPause();
                                ani.loop = false;
                                ani.AnimationName = "over";
                                exclamObj.SetActive(true);
                                exclamObj1.SetActive(true);
                            }
                        }
                    }

                    if (GunBloodGameData.Instance.MainPlayerNew.isBreaking && isLooking == true)
                    {
                        Invoke("PushFail", 1f);
                        ani.loop = false;
                        ani.AnimationName = "over";
                        exclamObj.SetActive(true);
                        exclamObj1.SetActive(true);
                        moveSpeed = 0;
                        StopAllCoroutines();
                    }

                    if (goHome == true && isDisplayExclamationPoint == true)
                    {
                        if (transform.position.x > 1f)
                        {
                            if (transform.position.x < 1.5f)
                            {
                                exclamObj.SetActive(true);
                            }
                        }
                    }
                }
                break;
            case "1006":
                {
                    // Compares against the threshold cached in Init. isFail keeps the fail
                    // sequence from starting more than once.
                    if (GunBloodGameData.Instance.noise >= noise)
                    {
                        if (!isFail)
                        {
                            isFail = true;
                            GunBloodGameData.Instance.MainPlayerNew.stopTouch = true;
                            StartCoroutine(FailAnimation());
                        }
                    }
                }
                break;
            case "1010":
            case "1011":
            case "1012":
                {
                    // Once succesOrFail is true, the chase stops moving for the rest of the level.
                    if (FightSceneManager.Instance.succesOrFail == true)
                    {
                        return;
                    }
                    // Translate uses the root's local space, so the skeleton flip in Init does not
                    // reverse this direction.
                    transform.Translate(Vector3.right * moveSpeed * Time.deltaTime);
                    // Between local x -3 and -2 the guard slows to 0.5. The first frame in that
                    // band schedules one recoverSpeed, which restores 2 after 3.8 s.
                    if(transform.localPosition.x>-3)
                    {
                        if (transform.localPosition.x<-2)
                        {
                            moveSpeed = 0.5f;
                            if (!IsInvoking("recoverSpeed"))
                            {
                                Invoke("recoverSpeed", 3.8f);
                            }
                        }

                    }

                    // Within 0.5 units of any scene block, each frame adds 2 units/s to the right
                    // and 50 units/s upward, lifting the monster over the block.
                    for (int i = 0; i < GetSceneBlock.Instance.sceneBlockTranArray.Length; i++)
                    {
                        if (Vector3.Distance(transform.position, GetSceneBlock.Instance.sceneBlockTranArray[i].position) < 0.5f)
                        {
                            transform.Translate(Time.deltaTime * Vector3.right * 2f);
                            transform.Translate(Time.deltaTime * Vector3.up * 50);
                        }
                    }


                }
                break;
        }


    }

    /// <summary>
    /// Timeline after the noise fail: the player's animation changes at once, the monster's
    /// "attack2" starts at 0.1 s, the player's "player7" starts at 0.56 s, and the fail screen
    /// comes about 1 s after that.
    /// </summary>
    private IEnumerator FailAnimation()
    {
        GunBloodGameData.Instance.MainPlayerNew.sa.loop = false;
        GunBloodGameData.Instance.MainPlayerNew.sa.AnimationName = "player6";

        yield return new WaitForSeconds(0.1f);
        ani.loop = false;
        ani.AnimationName = "attack2";

        yield return new WaitForSeconds(0.46f);
        GunBloodGameData.Instance.MainPlayerNew.sa.loop = false;
        GunBloodGameData.Instance.MainPlayerNew.sa.AnimationName = "player7";

        Invoke("PushFail", 1f);
    }


    /// <summary>
    /// Every fail path ends here. When FightSceneManager.Instance.succesOrFail is already true,
    /// nothing is pushed.
    /// </summary>
    private void PushFail()
    {
        if (!FightSceneManager.Instance.succesOrFail)
        {
            Singleton<ContextManager>.Instance.Push(new FailContext());
        }
            
    }





    /// <summary>
    /// Multiplies the current x scale rather than setting it. Starting at 1, one call with -1 gives
    /// -1 and a second gives 1 again, while a call with 1 changes nothing.
    /// </summary>
    public void SwitchDirection(int direction)
    {
        Skeleton.localScale = new Vector3(Skeleton.localScale.x * direction, Skeleton.localScale.y, 1f);
    }

    /// <summary>
    /// Called only through Invoke after the slowdown band. It sets 2 regardless of the speed before
    /// the slowdown.
    /// </summary>
    private void recoverSpeed()
    {
        moveSpeed = 2;
    }

    /// <summary>
    /// Only stage 1010 reacts to contact, and only with a collider on the "Player" layer. The
    /// police dog is halted and input is stopped before the fail sequence.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D other)
    {
        string nowStage = GunBloodGameData.Instance.currentStageId;
        switch (nowStage)
        {
            case "1010":
                {
                    if (other.collider.gameObject.layer == LayerMask.NameToLayer("Player"))
                    {
                        GunBloodGameData.Instance.policeDog.moveSpeed = 0;
                        GunBloodGameData.Instance.MainPlayerNew.stopTouch = true;
                        StartCoroutine(Fail());

                    }
                }
                break;
        }

        
       
    }


    /// <summary>
    /// Timeline after contact: "attack" at 0.1 s, the player's "down" at 0.56 s, then a 2 s fade of
    /// FightView.Instance.img to full alpha. PushFail runs about 2.56 s after the hit.
    /// </summary>
    private IEnumerator Fail()
    {
        GunBloodGameData.Instance.MainPlayerNew.sa.loop = false;
        GunBloodGameData.Instance.MainPlayerNew.sa.AnimationName = "idle_up";

        yield return new WaitForSeconds(0.1f);
        ani.loop = false;
        ani.AnimationName = "attack";

        yield return new WaitForSeconds(0.46f);
        GunBloodGameData.Instance.MainPlayerNew.sa.loop = false;
        GunBloodGameData.Instance.MainPlayerNew.sa.AnimationName = "down";
        FightView.Instance.xjText.gameObject.SetActive(true);
        FightView.Instance.xjText.Reset(12);
        FightView.Instance.img.DOFade(1, 2f).OnComplete(() => 
        {
            PushFail();
        });
    }



    /// <summary>
    /// Halts patrol tweens and coroutines. Calls scheduled with Invoke, such as PushFail and
    /// recoverSpeed, still run.
    /// </summary>
    public void StopMove()
    {
        transform.DOPause();
        StopAllCoroutines();
    }

}
