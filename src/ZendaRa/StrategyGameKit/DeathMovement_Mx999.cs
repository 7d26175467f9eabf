/*
 * Death movement that keeps the behaviour of DeathMovement_Common; its Init just forwards to the
 * base.
 */
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
	public class DeathMovement_Mx999 : DeathMovement_Common 
	{
		public DeathMovement_Mx999()
		{
			
		}

		public override Movement Init (Character character)
		{
			return base.Init (character);
		}


	}
}
