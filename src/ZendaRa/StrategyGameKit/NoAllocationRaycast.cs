/*
 * Raycast whose LayerMask reads and writes the inherited layerMask; EmptyRaycastHit is a default
 * hit.
 */
using UnityEngine;

namespace ZendaRa.StrategyGameKit {
	public class NoAllocationRaycast : BasicRaycast
	{
		public override int LayerMask
		{
			set => layerMask = value;
			get => layerMask;
		}
		public static RaycastHit2D EmptyRaycastHit = default(RaycastHit2D);
	}
}
