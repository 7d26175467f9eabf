/*
 * Gathers the 2D colliders and rigidbodies under this object's parent, indexes them by tag, and
 * switches them together between trigger and solid, static and dynamic, enabled and disabled, or
 * to another layer. Init must run before any other member, because every array and dictionary used
 * here is filled there. RagdollSwitch ties the body types and trigger state to the character's
 * animator. CreateStump clones one tagged part and flings it, and the FollowBone coroutine moves
 * this transform to a Spine bone every frame until FollowBone_End stops it.
 */
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZendaRa;
using ZendaRa.StrategyGameKit;

public class ColliderController : MonoBehaviour
{
    /// <summary>
    /// Set by Init, whose argument defaults to null; RagdollSwitch and FollowBone_Start need it to
    /// be non-null.
    /// </summary>
    private Character character;

    [SerializeField]
    private Collider2D[] colliderBoxArray;
    private Dictionary<string, Collider2D> colliderBoxDictionary;
    public Dictionary<string, Collider2D> ColliderBoxDictionary { get { return colliderBoxDictionary; } }

    [SerializeField]
    private Rigidbody2D[] rigidBody2DArray;
    /// <summary>
    /// Reports only the first collider's state, so it matches the others only while they are
    /// changed together, as this setter does.
    /// </summary>
    public bool ColliderEnabled
    {
        get { return colliderBoxArray[0].enabled; }
        set { for (int i = 0; i < colliderBoxArray.Length; i++) { colliderBoxArray[i].enabled = value; } }
    }

    public Rigidbody2D[] RigidBody2DArray { get { return rigidBody2DArray; } }
    private Dictionary<string, Rigidbody2D> rigidBody2DDictionary;
    public Dictionary<string, Rigidbody2D> RigidBody2DDictionary { get { return rigidBody2DDictionary; } }

    private Bone followBone;
    private Rigidbody2D[] rigidbody2Ds;
    public void Init(Character character = null)
    {
        this.character = character;
        // Replaces any serialized arrays with the active components of the parent and all its
        // descendants, which includes this object and its siblings.
        colliderBoxArray = this.transform.parent.GetComponentsInChildren<Collider2D>();
        rigidBody2DArray = this.transform.parent.GetComponentsInChildren<Rigidbody2D>();
        if (RigidBody2DArray.Length == 0)
        {
            throw new UnassignedReferenceException("ColliderController没有找到刚体");
        }
        // ToDictionary throws on a repeated key, so every collider, and below every rigidbody,
        // needs a tag of its own.
        colliderBoxDictionary = colliderBoxArray.ToList().ToDictionary(dd => dd.tag, dd => dd);
        rigidBody2DDictionary = rigidBody2DArray.ToList().ToDictionary(dd => dd.tag, dd => dd);
    }
    /// <summary>
    /// Unity also calls a method with this name in the editor when the component is added or reset.
    /// </summary>
    public void Reset()
    {
        ColliderEnabled = true;
    }
    void BeStatic()
    {
        SwitchRigidbodyType(RigidbodyType2D.Static);
        ColliderEnabled = false;
    }
    void BeActive()
    {
        SwitchRigidbodyType(RigidbodyType2D.Dynamic);
        ColliderEnabled = true;
    }
    public bool IsTrigger
    {
        get
        {
            return colliderBoxArray[0].isTrigger;
        }
        set
        {
            for (int i = 0; i < colliderBoxArray.Length; i++)
            {
                colliderBoxArray[i].isTrigger = value;
            }
        }
    }
    public int GetCurrentLayer()
    {
        if (colliderBoxArray.Length == 0)
        {
            Debugx.LogError("没盒");
            // Returns -1 when there are no colliders; otherwise it gives the layer of the first
            // collider's object.
            return -1;
        }
        else return colliderBoxArray[0].gameObject.layer;
    }
    public void SetAllLayerMask(int layer)
    {
        for (int i = 0; i < colliderBoxArray.Length; i++)
        {
            colliderBoxArray[i].gameObject.layer = layer;
        }
    }
    public void TriggerAllCollider(bool isTrigger, string except)
    {
        for (int i = 0; i < colliderBoxArray.Length; i++)
        {
            if (!colliderBoxArray[i].CompareTag(except))
            {
                colliderBoxArray[i].isTrigger = isTrigger;
            }
        }
    }
    public void TriggerAllCollider(bool isTrigger)
    {
        for (int i = 0; i < colliderBoxArray.Length; i++)
        {
            colliderBoxArray[i].isTrigger = isTrigger;
        }
    }

    /// <param name="except">不用这个参数就传string.empty即可</param>
    public void TriggerAllCollider(bool isTrigger, float recoverTime, string except)
    {
        // A zero time changes nothing at all, not even the immediate switch.
        if (recoverTime == 0) { return; }
        if (except.Equals(string.Empty)) { TriggerAllCollider(isTrigger); }
        else TriggerAllCollider(isTrigger, except);
        // After recoverTime seconds the opposite value is written to the same colliders, whatever
        // they held before; for example, (true, 2, "Head") makes every collider except Head a
        // trigger, then makes them solid 2 s later.
        StartCoroutine(RecoverTrigger(recoverTime, !isTrigger, except));
    }
    public Stump CreateStump(string rootTag, Vector2 force)
    {
        // The clone copies the whole tagged part with its children, and it is then given a uniform
        // 0.01 scale and the original's world position and rotation.
        Transform stump = Instantiate(colliderBoxDictionary[rootTag].transform);
        stump.localScale = Vector3.one * 0.01f;
        stump.position = colliderBoxDictionary[rootTag].transform.position;
        stump.rotation = colliderBoxDictionary[rootTag].transform.rotation;
        // The original is hidden so that the part looks detached, and the hinge is disabled so
        // that the copy is not pinned to where it was.
        colliderBoxDictionary[rootTag].gameObject.SetActive(false);
        if (stump.HasComponent<HingeJoint2D>())
        {
            stump.GetComponent<HingeJoint2D>().enabled = false;
        }
        // Every body in the clone becomes dynamic so it falls freely; the field is overwritten on
        // each call.
        rigidbody2Ds = stump.GetComponentsInChildren<Rigidbody2D>();
        for (int i = 0; i < rigidbody2Ds.Length; i++)
        {
            rigidbody2Ds[i].bodyType = RigidbodyType2D.Dynamic;
        }

        // The cloned root must carry a Rigidbody2D and a BoxCollider2D, or GetComponent returns
        // null and this throws.
        stump.GetComponent<Rigidbody2D>().AddForce(force);
        stump.GetComponent<BoxCollider2D>().isTrigger = false;
        Stump stmp = stump.gameObject.AddComponent<Stump>();
        stmp.Init();
        // The clone is destroyed 3 s later, so the returned Stump stops being usable after that.
        DestroyAfterDelay(stump);
        return stmp;
    }
    private void DestroyAfterDelay(Transform tran)
    {
        Destroy(tran.gameObject, 3f);
    }

    /// <summary>
    /// On true, the bodies go dynamic, the colliders go solid and the animator is turned off, so
    /// physics drives the limbs; false reverses all three.
    /// </summary>
    public void RagdollSwitch(bool on)
    {
        if (on)
        {
            SwitchRigidbodyType(RigidbodyType2D.Dynamic);
            TriggerAllCollider(false);
            character.SkeletonController.AnimatorEnabled(false, 0f);
        }
        else
        {
            SwitchRigidbodyType(RigidbodyType2D.Static);
            TriggerAllCollider(true);
            character.SkeletonController.AnimatorEnabled(true, 0f);
        }
    }

    public void AddForce(string rootTag, Vector2 force)
    {
        // A tag with no rigidbody is caught here and only logged, whereas AddTorque below lets the
        // lookup throw.
        try
        {
            rigidBody2DDictionary[rootTag].AddForce(force);
        }
        catch (System.Exception)
        {
            Debugx.Log(rootTag);
        }
    }
    public void AddTorque(string rootTag, float torque)
    {
        rigidBody2DDictionary[rootTag].AddTorque(torque);
    }

    public void FollowBone_Start(string boneName)
    {
        // Searches only the first SkeletonAnimation and throws when the bone is absent; the
        // coroutine is started by name so FollowBone_End can stop it by the same name.
        followBone = character.AnimationBridge.SkeletonAnimation[0].skeleton.FindBone(boneName);
        if (followBone == null) { throw new UnityException("Bone : " + boneName + " Not Found in " + character.AnimationBridge.SkeletonAnimation[0].name); }
        StartCoroutine("FollowBone");
    }
    public void FollowBone_End()
    {

        StopCoroutine("FollowBone");
    }
    IEnumerator FollowBone()
    {
        while (true)
        {
            // Only the position follows the bone's world position; rotation is left alone.
            transform.position = followBone.GetWorldPosition(character.AnimationBridge.SkeletonAnimation[0].transform);
            yield return null;
        }
    }
    IEnumerator RecoverTrigger(float time, bool isTrigger, string except)
    {
        yield return Yielders.GetWaitForSeconds(time);
        TriggerAllCollider(isTrigger, except);
    }
    /// <summary>
    /// Applies to every rigidbody collected in Init.
    /// </summary>
    public void SwitchRigidbodyType(RigidbodyType2D rigidbodyType2D)
    {
        for (int i = 0; i < rigidBody2DArray.Length; i++)
        {
            rigidBody2DArray[i].bodyType = rigidbodyType2D;
        }
    }
}
