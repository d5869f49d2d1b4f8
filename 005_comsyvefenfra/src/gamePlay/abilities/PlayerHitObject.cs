/*
 * Attaches a timed effect object to a player and destroys it when its lifetime runs out, switching
 * on any prepared follow-up objects at that moment. The base class snaps itself onto the player's
 * model in Start and counts Lifetime down each frame. The falling variant instead parents itself
 * to the player and hangs ten units up per second of FallingTime. Once it has landed, it holds the
 * player stopped for whatever lifetime is left.
 */
using UnityEngine;
using System.Collections.Generic;
using com.syvefen.core.log;

namespace com.syvefen.fra.gamePlay.abilities {
	// when someone gets hit
	public class PlayerHitObject : MonoBehaviour {
				
		public Player Player {
			get;
			set;
		}
		public List<GameObject> PostLifetimeSpawns = new List<GameObject> ();
		public float Lifetime {
			get;
			set;
		}
		public virtual void Awake() {
			// Follow-up objects start hidden, so they appear only when FinishObject releases them.
			for(int i = 0; i < PostLifetimeSpawns.Count; i++) {
				PostLifetimeSpawns[i].SetActive(false);
			}
		}
		
		public virtual void Start () {
			if(Player) {
				Vector3 localOffset = transform.localPosition;
				transform.position = Player.transform.position + localOffset;
				transform.SetParent(Player.PlayerModel);
				transform.localPosition = Vector3.zero;
				transform.localRotation = Quaternion.identity;
				transform.localScale = Vector3.one;
			}
		}
		private void FinishObject() {
			for(int i = 0; i < PostLifetimeSpawns.Count; i++) {
				// Unparenting first keeps the follow-up objects alive after this object is
				// destroyed.
				PostLifetimeSpawns[i].transform.SetParent(null);
				PostLifetimeSpawns[i].SetActive(true);
			}
			Destroy(gameObject);
		}
		public virtual void Update() {
			// A Lifetime of zero or less on the first check finishes the object in its first
			// Update.
			if(Lifetime > 0) {
				Lifetime -= Time.deltaTime;
				if(Lifetime <= 0) {
					FinishObject();	
				}
			} else {
				FinishObject();	
			}
		}
	}
	
	public class PlayerHitObjectFalling : PlayerHitObject {

		public float FallingTime = 0;
		float _height = 0;
		public override void Awake() {
			base.Awake();
		}
		public override void Start () {
			if(Player) {
				transform.position = Player.transform.position;
				transform.SetParent(Player.transform);	
			}
			UpdateHeight();
		}
		void UpdateHeight()
		{
			// Example: FallingTime 0.5 gives a height of 5, which falls to 0 as FallingTime runs
			// out.
			_height = 10.0f * FallingTime;
			
			Vector3 v3 = gameObject.transform.localPosition;
			v3.y = _height;
			gameObject.transform.localPosition = v3;
		}
		public override void Update () {
			if(FallingTime > 0) {
				FallingTime -= Time.deltaTime;
				if(FallingTime <= 0) {
					FallingTime = 0;
				}
			} else {
				// Lifetime is also counted down in base.Update during the fall, so the stop only
				// covers what remains of it.
				Player.Stop(Lifetime, true);	
			}
			UpdateHeight();
			base.Update();
		}
	}
	
}
