/*
 * Plays a hit effect when the parent Character reports a hit by a collider with this object's tag.
 * The effect is chosen by character id: 100, 101 and 112 each have one, and any other id plays
 * nothing. With no parent Character, no handler is attached.
 */
using ZendaRa;
using ZendaRa.StrategyGameKit;
using UnityEngine;

public class Sheild : MonoBehaviour
{
    private Character character;

    private Quaternion rotation;

    private void Start()
    {
        character = GetComponentInParent<Character>();
        // Captured once at Start with 30 degrees added to z, so a starting z of 10 gives effects
        // at 40; later rotation of this object is ignored.
        rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 30 + transform.rotation.eulerAngles.z);
        if (character != null)
        {
            character.HitEvent += OnHit;
        }
    }
    private void OnHit(object sender, HitEventArgs e)
    {
        if (e.Collider2D.CompareTag(transform.tag))
        {
            PlaySE();
        }
    }

    private void PlaySE()
    {
        switch (character.CharacterData.npcData.characterId)
        {
            case "100":
                Singleton<ParticleManager>.Instance.PlayEffectWithRotation("toukui", transform.position, rotation, null, 1, false, -1f);
                break;
            case "101":
                Singleton<ParticleManager>.Instance.PlayEffectWithRotation("fangdanyi", transform.position, rotation, null, 1, false, -1f);
                break;
            case "112":
                Singleton<ParticleManager>.Instance.PlayEffectWithRotation("fangdanyi", transform.position, rotation, null, 1, false, -1f);
                break;
        }
    }
}
