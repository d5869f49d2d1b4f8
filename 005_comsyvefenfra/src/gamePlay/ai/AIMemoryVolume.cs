/*
 * Marks trigger areas that record which non-ghost players are inside, so a player's current volume
 * and its AI action list can be looked up. Every live volume adds itself to a shared static list
 * on Awake and removes itself on destroy. Contains scans that list in registration order and
 * returns the first volume holding the player, or null.
 */
using UnityEngine;
using System.Collections.Generic;
using com.syvefen.fra.gamePlay.abilities;
using com.syvefen.core.log;

namespace com.syvefen.fra.gamePlay.ai {
	public class AIMemoryVolume : MonoBehaviour {
		
		SpriteRenderer _visual;
		
		public bool ExclusiveAction = false;
		
		static List<AIMemoryVolume> _volumes = new List<AIMemoryVolume>();
		
		public List<PlayerAbilityBotv2.EAIAction> AIAction = new List<PlayerAbilityBotv2.EAIAction>();
		
		void Awake() {
			
			_volumes.Add(this);
			
			_visual = GetComponent<SpriteRenderer>();
			// A SpriteRenderer on the same object is required, and it is hidden as soon as the
			// volume wakes.
			_visual.enabled = false;
			
		}
		void OnDestroy() {
			_volumes.Remove(this);
		}
		void Update() {
			
		}
		
		List<Player> _insideMe = new List<Player>();
		void OnTriggerEnter2D(Collider2D c) {
			
			Player player = c.gameObject.GetComponent<Player>();
			
			// Ghost players are neither added nor removed, so they never count as inside.
			if(player && !player.IsGhost) {
				
				_insideMe.Add(player);
				
			}
			
		}
		void OnTriggerExit2D(Collider2D c) {
			
			Player player = c.gameObject.GetComponent<Player>();
			
			if(player && !player.IsGhost) {
				
				_insideMe.Remove(player);
				
			}
		}
		
		public static AIMemoryVolume Contains(Player p) {
			
			for(int i = 0; i < _volumes.Count; i++) {
				
				if(_volumes[i].ListContains(p)) {
					return _volumes[i];
				}
				
			}
			
			return null;
			
		}
		public bool ListContains(Player p) {
			
			return _insideMe.Contains(p);
			
		}
		
		void OnDrawGizmos() {
			
		}
		
	}
}
