/*
 * A chasing dog moves along its local right axis at moveSpeed every frame while
 * FightSceneManager's succesOrFail is false, playing a looping Spine run animation. Init starts a
 * timeline that, after 7 seconds, repeats 10-second cycles with a possible speed burst. Touching
 * the Player layer stops everyone and runs the fail sequence, which ends by pushing the fail
 * screen.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using ZendaRa;

public class MonsterDog : MonoBehaviour
{
    public Spine.Unity.SkeletonAnimation ani;

    Vector3 originalPos;
    Vector3 targetPos;
    public float moveSpeed;
    bool isMoving;

    bool goOrBack;
    bool isLooking;
    float noise;
    Rigidbody2D rd2d;

    public virtual Transform Skeleton { get; set; }

    /// <summary>
    /// Sets the Skeleton and ani references that SwitchDirection and the collision handling use, so
    /// it must run before either.
    /// </summary>
    public void Init()
    {
        Skeleton = transform.Find("Skeleton");
        ani = Skeleton.GetComponent<Spine.Unity.SkeletonAnimation>();
        originalPos = transform.position;
        ani.loop = true;
        ani.AnimationName = "run";
        
        StartCoroutine(DogCharge());
    }

    private void Update()
    {
        if (FightSceneManager.Instance.succesOrFail)//一命通关，怪物停止移动
        {
            return;
        }
        transform.Translate(Vector3.right*moveSpeed*Time.deltaTime);
        // Between local x -3 and -2 the dog slows to 0.5. The first frame in that band schedules
        // one recoverSpeed after 3.8 seconds.
        if (transform.localPosition.x > -3)
        {
            if (transform.localPosition.x < -2)
            {
                moveSpeed = 0.5f;
                if (!IsInvoking("recoverSpeed"))
                {
                    Invoke("recoverSpeed", 3.8f);
                }
            }
        }

        // Within 0.5 units of any scene block, the dog gets an extra push right of 2 units per
        // second, and at speed 2 or more it is also moved up 50 units per second.
        for (int i=0;i< GetSceneBlock.Instance.sceneBlockTranArray.Length;i++)
        {
            if(Vector3.Distance(transform.position, GetSceneBlock.Instance.sceneBlockTranArray[i].position)<0.5f)
            {
                if (moveSpeed < 2)
                {
                    transform.Translate(Time.deltaTime * Vector3.right * 2);
                }
                else
                {
                    transform.Translate(Time.deltaTime * Vector3.right * 2);
                    transform.Translate(Time.deltaTime * Vector3.up * 50);
                }
            }
        }
    }

    /// <summary>
    /// Player input stops at once. After 0.23 seconds the dog idles and the player plays its down
    /// animation, the screen image fades in over 2 seconds with the text shown, and 2 seconds later
    /// the fail context is pushed.
    /// </summary>
    IEnumerator PushFail()
    {
        GunBloodGameData.Instance.MainPlayerNew.stopTouch = true;
        yield return Yielders.GetWaitForSeconds(0.23f);
        ani.loop = true;
        ani.AnimationName = "idle";
        GunBloodGameData.Instance.MainPlayerNew.sa.loop = false;
        GunBloodGameData.Instance.MainPlayerNew.sa.AnimationName = "down";

        FightView.Instance.img.DOFade(1, 2);
        FightView.Instance.xjText.gameObject.SetActive(true);
        FightView.Instance.xjText.Reset(12);
        yield return Yielders.GetWaitForSeconds(2);
        Singleton<ContextManager>.Instance.Push(new FailContext());
    }

    public void SwitchDirection(int direction)
    {
        // Multiplies rather than sets the x scale, so -1 mirrors from whatever the current facing
        // is and 1 leaves it unchanged.
        Skeleton.localScale = new Vector3(Skeleton.localScale.x * direction, Skeleton.localScale.y, 1);
    }

    private void recoverSpeed()
    {
        moveSpeed = 2;
    }

    /// <summary>
    /// Contact only fails the run while succesOrFail is false. It stops the policeman, the player
    /// and the dog itself first.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.collider.gameObject.layer == LayerMask.NameToLayer("Player") && !FightSceneManager.Instance.succesOrFail)//必须要未通关才会失败
        {
            GunBloodGameData.Instance.policeman.moveSpeed = 0;
            GunBloodGameData.Instance.MainPlayerNew.speed = 0;
            // StopAllCoroutines ends the charge cycle before PushFail starts.
            StopAllCoroutines();
            CancelInvoke("recoverSpeed");
            moveSpeed = 0;
            ani.loop = false;
            ani.AnimationName = "attack";
            StartCoroutine(PushFail());
        }
    }

    IEnumerator DogCharge()
    {
        yield return Yielders.GetWaitForSeconds(7);
        StartCoroutine(RandomTime());
    }


    public IEnumerator RandomTime()
    {
        yield return Yielders.GetWaitForSeconds(5);

        // Integer Random.Range excludes the upper bound, so values 1 to 99 are drawn and 50 of
        // those 99 give a 5-second burst at speed 5. Either way, speed returns to 2 after the
        // second wait and the cycle restarts.
        int random = Random.Range(1, 100);
        if (random <= 50)
        {
            moveSpeed = 5;
        }

        yield return Yielders.GetWaitForSeconds(5);
        moveSpeed = 2;

        StartCoroutine(RandomTime());
    }

    public void StopIEnumerator()
    {
        // Ends the charge cycle; a dog slowed below 2 keeps its slowdown, while any other speed,
        // e.g. 5 mid-burst, drops back to 2.
        StopAllCoroutines();
        if (moveSpeed < 2)
        {
            return;
        }
        else
        {
            recoverSpeed();
        }
    }
}
