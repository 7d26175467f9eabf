/*
 * Cuts off body parts when they are damaged and shows blood at the cut. Init looks up nine
 * blood-point objects by fixed paths and hides them. Start waits for the hurt box and then listens
 * for damage. A damaged part other than Body or the Invincible tags is cloned as a flung stump
 * through ColliderController, its matching blood point is shown, and the stump is made to wriggle;
 * a head hit also forces the death movement. Init must run before any damage arrives, because
 * SquirtBlood indexes the array that Init fills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZendaRa;
using ZendaRa.StrategyGameKit;

public class DismembermentController : MonoBehaviour
{
    private Character character;
    DamageInfo damageInfo;
    HingeJoint2D hingeJoint2D;
    Transform copy;
    /// <summary>
    /// 被攻击建造物方向
    /// </summary>
    Vector2 damageBoxDirection;

    /// <summary>
    /// SquirtBlood relies on this order: 0 head, 1–2 right arm, 3–4 left arm, 5–6 right leg, 7–8
    /// left leg.
    /// </summary>
    public GameObject[] squirtBloodObjArray;
    GameObject HeadBloodPoint;
    GameObject RightArmBloodPoint;
    GameObject RightSmallArmBloodPoint;
    GameObject LeftArmBloodPoint;
    GameObject LeftSmallArmBloodPoint;

    GameObject RightLegBloodPoint;
    GameObject RightSmallLegBloodPoint;
    GameObject LeftLegBloodPoint;
    GameObject LeftSmallLegBloodPoint;
    public void Init()
    {
        // Find returns null for a path that does not exist, and .gameObject then throws, so the
        // skeleton hierarchy must match these paths exactly.
        HeadBloodPoint = transform.Find("Skeleton/yao/shenti2/shneti1/HeadBloodPoint").gameObject;
        RightArmBloodPoint = transform.Find("Skeleton/yao/shenti2/shneti1/RightArmBloodPoint").gameObject;
        RightSmallArmBloodPoint = transform.Find("Skeleton/yao/shenti2/shneti1/gebo2_2/RightSmallArmBloodPoint").gameObject;
        LeftArmBloodPoint = transform.Find("Skeleton/yao/shenti2/shneti1/LeftArmBloodPoint").gameObject;
        LeftSmallArmBloodPoint = transform.Find("Skeleton/yao/shenti2/shneti1/gebo1_2/LeftSmallArmBloodPoint").gameObject;

        RightLegBloodPoint = transform.Find("Skeleton/yao/RightLegBloodPoint").gameObject;
        RightSmallLegBloodPoint = transform.Find("Skeleton/yao/tui2_1/RightSmallLegBloodPoint").gameObject;
        LeftLegBloodPoint = transform.Find("Skeleton/yao/LeftLegBloodPoint").gameObject;
        LeftSmallLegBloodPoint = transform.Find("Skeleton/yao/tui1_1/LeftSmallLegBloodPoint").gameObject;

        squirtBloodObjArray = new GameObject[]{HeadBloodPoint, RightArmBloodPoint,RightSmallArmBloodPoint,LeftArmBloodPoint,LeftSmallArmBloodPoint,
                                               RightLegBloodPoint,RightSmallLegBloodPoint,LeftLegBloodPoint,LeftSmallLegBloodPoint};
        ResetSquirtBlood();
    }

    // Use this for initialization
    void Start()
    {
        character = GetComponent<Character>();
        if (character == null)
        {
            character = GetComponentInParent<Character>();
        }
        StartCoroutine(AddListener());
    }

    IEnumerator AddListener()
    {
        // Polls every frame until the hurt box is assigned, then subscribes once; if it stays
        // null, no listener is ever added.
        while (character.CharacterHurtBox == null)
        {
            yield return null;
        }
        character.DamagedEvent += OnHpChanged;
    }

    void OnHpChanged(object sender, DamageInfo di,Vector2 hpChanged)
    {
        // These tags leave the body whole.
        if (di.HurtPart == "Body" || di.HurtPart == "Invincible" || di.HurtPart == "Invincible1" || di.HurtPart == "Invincible2"
            || di.HurtPart == "Invincible3" || di.HurtPart == "Invincible4" || di.HurtPart == "Invincible5" || di.HurtPart == "Invincible6"
            || di.HurtPart == "Invincible7" || di.HurtPart == "Invincible8" || di.HurtPart == "Invincible9") { return; }
        // A head hit stops animation coroutines, hands the damage info to the death movement,
        // finishes the attack and queues death, all before the stump is made.
        if (di.HurtPart == "Head")
        {
            character.AnimationBridge.StopAllCoroutine();
            (character.DeathMovement as DeathMovement_Common).DamageInfo = di;
            character.Attacks.FinishOneAfterRoll();
            character.NextMovement = character.DeathMovement;
        }
        // HurtPart is used as a collider tag, so each remaining part needs a collider with that
        // tag; the force is the causer's velocity times 300, so (2, 0) gives (600, 0).
        Stump stmp = character.ColliderController.CreateStump(di.HurtPart, di.damageCauserVelocity * 300);
        SquirtBlood(di.HurtPart);
        // Integer Random.Range excludes its maximum, so the arguments fall in 3–9 and 1–4.
        stmp.Wriggle(UnityEngine.Random.Range(3, 10), UnityEngine.Random.Range(1, 5));
    }

    /// <summary>
    ///  关闭所有喷血点
    /// </summary>
    public void ResetSquirtBlood()
    {
        // Only active points are switched off.
        for (int i = 0; i < squirtBloodObjArray.Length; i++)
        {
            if (squirtBloodObjArray[i].activeSelf)
            {
                squirtBloodObjArray[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// A _0 suffix maps to the upper limb point and _1 to the lower one; unknown names show
    /// nothing.
    /// </summary>
    void SquirtBlood(string bloodPointName)
    {
        switch (bloodPointName)
        {
            case "Head":
                squirtBloodObjArray[0].SetActive(true);
                break;
            case "LeftArm_0":
                squirtBloodObjArray[3].SetActive(true);
                break;
            case "LeftArm_1":
                squirtBloodObjArray[4].SetActive(true);
                break;
            case "RightArm_0":
                squirtBloodObjArray[1].SetActive(true);
                break;
            case "RightArm_1":
                squirtBloodObjArray[2].SetActive(true);
                break;
            case "RightLeg_0":
                squirtBloodObjArray[5].SetActive(true);
                break;
            case "RightLeg_1":
                squirtBloodObjArray[6].SetActive(true);
                break;
            case "LeftLeg_0":
                squirtBloodObjArray[7].SetActive(true);
                break;
            case "LeftLeg_1":
                squirtBloodObjArray[8].SetActive(true);
                break;
            default:
                break;
        }
    }
}
