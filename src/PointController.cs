/*
 * Keeps a name-to-Transform lookup of a Character's anchor points. Init finds or creates a Point
 * root, indexes its children by name and subscribes to the face-direction switch, which flips the
 * X scale of each IgnoreScalePoint entry. GetPoint then answers lookups.
 */
using System.Collections.Generic;
using UnityEngine;
using ZendaRa.StrategyGameKit;

public class PointController : MonoBehaviour
{
	#region Private Fields

	private enum CharacterPoint : int
	{
		FrontPoint = 0,
		BackPoint = 1,
		UpPoint = 2,
		DownPoint = 3,
		AimPoint = 4,
		DizzyPoint = 5,
		FreezePoint = 6,
		CrazyPoint = 7
	}

	#endregion

	#region Public Fields

	public Transform[] IgnoreRotationPoint;
	public Transform[] IgnoreScalePoint;

	#endregion

	#region Private Fields

	private Character character;
	private Transform pointsRoot;
	private Dictionary<string, Transform> pointDictionary;

	#endregion

	#region Public Methods

	public void Init(Character character)
	{
		this.character = character;
		// Looks for Point beside this object, but a newly made root is parented to the character.
		pointsRoot = transform.parent.Find("Point");
		if(pointsRoot == null)
		{
			var go = new GameObject("Point");
			go.transform.SetParent(character.transform);
			go.transform.localPosition = Vector3.zero;
			pointsRoot = go.transform;
		}
		pointDictionary = new Dictionary<string, Transform>(5);
		for(int i = 0; i < pointsRoot.childCount; ++i)
		{
			// Dictionary.Add throws if two children share a name.
			pointDictionary.Add(pointsRoot.GetChild(i).name, pointsRoot.GetChild(i));
		}
		character.SwitchFaceDireciton += OnSwitchDirection;
	}

	private void OnSwitchDirection(object sender)
	{
		for(int i = 0; i < IgnoreScalePoint.Length; ++i)
		{
			IgnoreScalePoint[i].localScale = IgnoreScalePoint[i].localScale.OverturnAxis(Axis.X);
		}
	}

	public void Reset()
	{ }

	/// <summary>
	/// Unknown names return null when autoCreateIfNotExist is false; otherwise a child at the
	/// root's origin is created and cached, so later calls return that same Transform.
	/// </summary>
	public Transform GetPoint(string pointName, bool autoCreateIfNotExist = true)
	{
		if(pointDictionary.ContainsKey(pointName))
		{
			return pointDictionary[pointName];
		}
		else if(autoCreateIfNotExist)
		{
			var go = new GameObject(pointName);
			go.transform.SetParent(pointsRoot);
			go.transform.localPosition = Vector3.zero;
			pointDictionary.Add(pointName, go.transform);
			return go.transform;
		}
		else
		{
			return null;
		}
	}

	#endregion
}
