using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
	public class NoAllocationSmartcast : NoAllocationRaycast, IRaycastColliderWithIMob
	{
		protected const float minFeetLength = 0.33f;//射线的最短长度
		protected IMob character;
		public IMob Mob { get => character; set => character = value; }
		/// <summary>
		/// Setting Length stores the field, but reading always returns minFeetLength.
		/// </summary>
		public override float Length { set => length = value; get => minFeetLength; }

		public override RaycastHit2D GetRaycastHit()
		{
			// Disabled casts return the empty hit without querying physics.
			if (Disabled)
				return EmptyRaycastHit;
			var rayStart = (Vector2)WorldPosition;
			var rayDirection = (Vector2)(Transform.rotation * GetDirection());
			// The cast length is 0.33 plus LookAhead.
			var rayLength = Length + LookAhead;
			return Physics2D.Raycast(rayStart, rayDirection, rayLength, LayerMask);
		}
	}
}
