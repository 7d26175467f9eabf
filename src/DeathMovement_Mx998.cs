/*
 * Death handled as in DeathMovement_Common, after which ColliderEnabled on the collider controller
 * is set to false.
 */
using UnityEngine;
using ZendaRa.StrategyGameKit;

public class DeathMovement_Mx998 : DeathMovement_Common
{
	public DeathMovement_Mx998()
	{

	}
	public override void GainingControl()
	{
		base.GainingControl ();
		this.character.ColliderController.ColliderEnabled = false;
	}

}
