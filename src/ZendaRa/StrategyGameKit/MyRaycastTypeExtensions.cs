/*
 * Tests MyRaycastType flags: true when container holds every bit of type.
 */
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
	public static class MyRaycastTypeExtensions
	{
		public static bool Contains(this MyRaycastType container, MyRaycastType type)
		{
			// A zero type always passes, since (container & 0) == 0.
			if ((container & type) == type)
				return true;
			return false;
		}
	}
}
