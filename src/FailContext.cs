/*
 * A context that opens the fight scene's FailView prefab when pushed.
 */
using UnityEngine;
using ZendaRa;

public class FailContext : BaseContext
{
	public FailContext()
		: base(new UIType("View/FightScene/FailView"))
	{

	}
}
