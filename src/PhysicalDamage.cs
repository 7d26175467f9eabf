/*
 * Turns a hit into a short ragdoll knock. Start subscribes to the parent Character's DamagedEvent.
 * After one frame, a positive HPChanged.y on a character not dying enables the ragdoll and zeroes
 * gravity. The hit body is pushed by Vector2.one times 350-599, e.g. (400, 400). After 0.05 s,
 * CloseRagdoll restores the saved gravity scales and turns the ragdoll off unless the character
 * has died.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZendaRa.StrategyGameKit;

public class PhysicalDamage : MonoBehaviour
{
	private void Start()
	{
		this.character = base.GetComponentInParent<Character>();
		this.normalGravityScale = new List<float>(15);
		if (this.character != null)
		{
			this.character.DamagedEvent += this.OnDamage;
		}
	}

	private void OnDamage(object sender, DamageInfo info, Vector2 HPChanged)
	{
		base.StartCoroutine(this.OnDamage(info, HPChanged));
	}

	private IEnumerator OnDamage(DamageInfo info, Vector2 HPChanged)
	{
		yield return null;
		// Waiting one frame lets the death movement be set first, so a killing blow skips the
		// knock.
		if (HPChanged.y > 0f && this.character.CurrentMovement != this.character.DeathMovement && this.character.NextMovement != this.character.DeathMovement)
		{
			this.character.ColliderController.RagdollSwitch(true);
			for (int i = 0; i < this.character.ColliderController.RigidBody2DArray.Length; i++)
			{
				this.normalGravityScale.Add(this.character.ColliderController.RigidBody2DArray[i].gravityScale);
				this.character.ColliderController.RigidBody2DArray[i].gravityScale = 0f;
			}
			this.randomValue = UnityEngine.Random.Range(350, 600);
			info.Collider2D.attachedRigidbody.AddForce(Vector2.one * this.randomValue);
			base.Invoke("CloseRagdoll", 0.05f);
		}
		yield break;
	}

	private void CloseRagdoll()
	{
		for (int i = 0; i < this.character.ColliderController.RigidBody2DArray.Length; i++)
		{
			this.character.ColliderController.RigidBody2DArray[i].gravityScale = this.normalGravityScale[i];
		}
		if (this.character.CurrentMovement == this.character.DeathMovement)
		{
			return;
		}
		this.character.ColliderController.RagdollSwitch(false);
	}

	private Character character;

	private List<float> normalGravityScale;

	private float randomValue;
}
