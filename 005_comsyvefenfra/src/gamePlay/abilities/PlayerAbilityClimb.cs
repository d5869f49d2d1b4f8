/*
 * Tracks how long it has been since the player last touched a near-vertical sticky surface. Update
 * increases _lastWallTime every frame. Entering or staying in contact with STICKY or ALLSTICKY
 * layers resets it when the first contact normal has |y| below 0.1. Other collisions only pass
 * through to the base hooks.
 */
using UnityEngine;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.scenes;
using com.syvefen.fra.config;
using com.syvefen.fra.utils;
using com.syvefen.fra.powerups;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using com.syvefen.fra.spine;
using com.syvefen.fra.gamePlay.objects;
 
namespace com.syvefen.fra.gamePlay.abilities {
	public class PlayerAbilityClimb : PlayerAbility {
		public PlayerAbilityClimb()
		{
		}

		float _lastWallTime = 0;

		protected override void Awake()
		{
			base.Awake();
		}

		protected override void Start()
		{
			base.Start();
		}

		protected override void Update()
		{
			_lastWallTime += Time.deltaTime;
			base.Update();
		}
		

		//movement

		void OnWall(bool landed, Vector3 normal) {
			// Only walls count: a normal of (1, 0.05) resets the timer, while floors and ceilings
			// such as (0, 1) do not.
			if (normal.y < 0.1f && normal.y > -0.1f) {
				_lastWallTime = 0.0f;
			}
		}

		public override void OnCollisionEnter2D(Collision2D collision) {

			if ( collision.gameObject.layer == (int)gamelayer.STICKY ) {

				OnWall(true, collision.contacts[0].normal);
			}
			else if ( collision.gameObject.layer == (int)gamelayer.ALLSTICKY ) {
				OnWall (true, collision.contacts [0].normal);
			}
			base.OnCollisionEnter2D (collision);
		}
		public override void OnCollisionStay2D(Collision2D collision) {
			if ( collision.gameObject.layer == (int)gamelayer.STICKY ) {
				OnWall(false, collision.contacts[0].normal);
			}
			else if ( collision.gameObject.layer == (int)gamelayer.ALLSTICKY ) {
				OnWall(false, collision.contacts[0].normal);
			}
			base.OnCollisionStay2D (collision);
		}
		
	}
}
