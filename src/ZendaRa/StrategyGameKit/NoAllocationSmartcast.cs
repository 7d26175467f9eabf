using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
	public class NoAllocationSmartcast : NoAllocationRaycast, IRaycastColliderWithIMob
	{
		protected const float minFeetLength = 0.33f;//射线的最短长度
		protected IMob character;
		public IMob Mob { get => character; set => character = value; }
		/// <summary>
		/// Reading Length gives the set length, and never less than minFeetLength.
		/// </summary>
		public override float Length { set => length = value; get => Mathf.Max(length, minFeetLength); }

		public override RaycastHit2D GetRaycastHit()
		{
			// Disabled casts return the empty hit without querying physics.
			if (Disabled)
				return EmptyRaycastHit;
			var rayStart = (Vector2)WorldPosition;
			var rayDirection = (Vector2)(Transform.rotation * GetDirection());
			// The cast length is Length (at least 0.33) plus LookAhead.
			var rayLength = Length + LookAhead;
			return Physics2D.Raycast(rayStart, rayDirection, rayLength, LayerMask);
		}
	}
}
