/*
 * Makes a dead character's body react to hits: on each hit taken while the death movement is
 * current, it pushes and spins the struck part's rigidbody. It subscribes to the hit event once,
 * in Start, after finding the character on this object or a parent.
 */
using UnityEngine;
using ZendaRa;
using ZendaRa.StrategyGameKit;

public class Corpse : MonoBehaviour
{
    private Character character;

    /// <summary>
    /// 基础力量
    /// </summary>
    private Vector2 force;
    /// <summary>
    /// Multiplies both the push and the torque.
    /// </summary>
    [Header("鞭尸力度")]
    public float forceScale;
    /// <summary>
    /// 开关
    /// </summary>
    [Header("开关")]
    public bool Trigger = true;

    private void Start()
    {
        character = GetComponent<Character>();
        if (character == null)
        {
            character = GetComponentInParent<Character>();
        }
        if (character == null)
        {
            Debugx.LogError("Corpse Couldn't find Character");
            return;
        }
        character.HitEvent += OnHit;
    }
    private void OnHit(object sender, HitEventArgs e)
    {
        // Hits before death are ignored.
        if (character.CurrentMovement != character.DeathMovement) { return; }

        if (e.DamageBox_Warrior != null)
        {
            // The direction comes from the damage box's z rotation, scaled by a random factor from
            // 1 to 3 and by the box's strength.
            force = GameDataUtil.DegreeToDirection(e.DamageBox_Warrior.transform.rotation.eulerAngles.z) * UnityEngine.Random.Range(1f, 3f) * e.DamageBox_Warrior.DamageBoxData.strength;
        }
        else
        {
            // With no damage box, a projectile is expected, and a fixed 500 replaces the strength.
            force = GameDataUtil.DegreeToDirection(e.Projectile_Evo.transform.rotation.eulerAngles.z) * 500f * UnityEngine.Random.Range(1f, 3f);
        }
        // Only tags that have a rigidbody get force and torque; the torque is forceScale times a
        // random value from -2 to 2.
        if (character.ColliderController.RigidBody2DDictionary.ContainsKey(e.Collider2D.tag))
        {
            character.ColliderController.AddForce(e.Collider2D.tag, forceScale * force);
            character.ColliderController.AddTorque(e.Collider2D.tag, forceScale * UnityEngine.Random.Range(-2f, 2f));
        }
    }
}
