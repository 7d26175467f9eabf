/*
 * Stand-up that waits for the Spine animation on track 0 of the first skeleton to finish and then
 * asks for GroundMovement. After 0.45 s it also slides the character 2.5 units along x, toward +x
 * for the player team and toward -x for everyone else; LosingControl stops both coroutines and the
 * slide.
 */
using System.Collections;
using ZendaRa;
using ZendaRa.StrategyGameKit;
using UnityEngine;

/// <summary>
/// Movement机制，角色上通过Movement发起各种移动需求
/// </summary>
public class StandUpMovement_Common : StandUpMovement
{

    float finalPosition;
    float lerpPosition;
    const float moveFrontDistance = 2.5f;
    bool moveFront;

    public StandUpMovement_Common()
    {

    }
    public override ZendaRa.StrategyGameKit.AnimationState AnimationState
    {
        get
        {
            return base.AnimationState;
        }
    }
    public override Movement Init(Character character)
    {
        return base.Init(character);
    }
    public override void Reset()
    {
        base.Reset();
    }

	public override bool DoMove()
	{
        if(moveFront)
        {
            // Each frame covers 20% of the remaining gap, so the slide slows as it nears the
            // target and its pace depends on frame rate; example: from 0 toward 2.5 it goes 0.5,
            // 0.9, 1.22.
            lerpPosition = Mathf.Lerp(lerpPosition, finalPosition, 0.2f);
            transform.position = new Vector3(lerpPosition, transform.position.y, transform.position.z);
        }
        return true;
	}

	public override bool LosingControl()
	{
        StopAllCoroutines();
        moveFront = false;
		return false;
	}

	public override void GainingControl()
	{
        // Reads the current entry on track 0, so an animation must be playing there when control
        // is gained.
        StartCoroutine(CountAnimationStop(this.character.AnimationBridge.SkeletonAnimation[0].state.GetCurrent(0).animation.duration));
        if (character.TeamType == TeamType.Player)
        {
            finalPosition = transform.position.x + moveFrontDistance;
        }
        else
        {
            finalPosition = transform.position.x - moveFrontDistance;
        }
        lerpPosition = transform.position.x;
        StartCoroutine(MoveFront());
	}

    IEnumerator MoveFront()
    {
        // The slide starts 0.45 seconds after gaining control; losing control first stops this
        // coroutine.
        yield return Yielders.GetWaitForSeconds(0.45f);
        moveFront = true;
    }

	IEnumerator CountAnimationStop(float time)
	{
		yield return Yielders.GetWaitForSeconds(time);
        character.NextMovement = character.GroundMovement;
	}

}
