using UnityEngine;
using ZendaRa;
using ZendaRa.StrategyGameKit;

[System.Serializable]
public class JointUnit
{
    public HingeJoint2D joint;
    [Header("被抱死的角度调整")]
    public float offsetDegree;
}
/// <summary>
/// On an execution death, shifts the limits of chosen joints so limbs settle at set angles.
/// </summary>
public class DeadLikeHuman : MonoBehaviour
{
    /// <summary>
    /// 需要修改关节限制的单位 一般是左右手脚
    /// </summary>
    public JointUnit[] jointUnit;
    JointAngleLimits2D jointAngleLimits2D;
    JointAngleLimits2D[] originalLimits;
    private Character character;
    void Start()
    {
        character = GetComponentInParent<Character>();
        character.DeadEvent += OnCharacterDead;
        originalLimits = new JointAngleLimits2D[jointUnit.Length];
        for (int i = 0; i < jointUnit.Length; i++)
        {
            originalLimits[i] = jointUnit[i].joint.limits;
        }
    }

    private void OnCharacterDead(object sender)
    {
        // Assumes the death movement is DeathMovement_Common; another type gives a null and
        // throws.
        if ((character.DeathMovement as DeathMovement_Common).deathCause == DeadCause.ByExecute)
        {
            for (int i = 0; i < jointUnit.Length; i++)
            {
                // Starts from the limits kept at Start, so a pooled unit that dies this way again
                // gets the same shift and not one more.
                jointAngleLimits2D = originalLimits[i];

                // Moving both limits by the same amount shifts the allowed range without changing
                // its width, e.g. -30..30 with offset 20 becomes -10..50.
                jointAngleLimits2D.max += jointUnit[i].offsetDegree;
                jointAngleLimits2D.min += jointUnit[i].offsetDegree;
                // JointAngleLimits2D is a struct, so the changed copy has to be assigned back to
                // the joint.
                jointUnit[i].joint.limits = jointAngleLimits2D;
            }
        }

    }

}
