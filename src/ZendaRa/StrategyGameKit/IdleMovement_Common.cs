/*
 * Idle for characters that can lose a leg: it shows climb0 when the SkeletonController on the
 * child named "Skeleton" reports LegLosed and idle0 otherwise, looking the child up on every read.
 * DoMove asks for DeathMovement once Blood is exactly 0.
 */
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
	public class IdleMovement_Common : IdleMovement
	{
		public IdleMovement_Common()
		{
			
		}
		
		public override AnimationState AnimationState {
	        get {
	            if (this.transform.Find("Skeleton").GetComponent<SkeletonController>().LegLosed)
	                return AnimationState.climb0;
	            else
	                return AnimationState.idle0;
	        }
	    }

		public override void Reset ()
		{
			base.Reset ();
		}

		public override Movement Init (Character character)
		{
			return base.Init (character);
		}
		
		public override void GainingControl ()
		{
			base.GainingControl ();
		}
		
		public override bool LosingControl ()
		{
			return base.LosingControl ();
		}
		
		public override bool DoMove ()
		{
			if (this.character.Blood == 0.0f)
				this.character.NextMovement = this.character.DeathMovement;
			return base.DoMove ();
		}

	}
}
