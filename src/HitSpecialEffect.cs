/*
 * For each hit on a collider whose object name lacks "Invincible", plays the "penxue" particle
 * effect at that collider's position and rotation.
 */
using UnityEngine;
using ZendaRa;
using ZendaRa.StrategyGameKit;

public class HitSpecialEffect : MonoBehaviour
{
    private Character character;
    private Transform hitTransform;

    private void Start()
    {
        character = GetComponentInParent<Character>();
        character.HitEvent += OnHit;
    }

    private void OnHit(object sender, HitEventArgs e)
    {
        // Kept in a field so that PlaySE can read it.
        hitTransform = e.Collider2D.transform;
        if (!hitTransform.name.Contains("Invincible"))
        {
            PlaySE();
        }
    }

    private void PlaySE()
    {
        Singleton<ParticleManager>.Instance.PlayEffectWithRotation("penxue", hitTransform.position, hitTransform.rotation);
    }
}
