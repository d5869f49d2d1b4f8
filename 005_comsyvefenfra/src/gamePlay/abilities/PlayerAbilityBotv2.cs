/*
 * Drives a bot by picking an action every short random interval. It rebuilds a short-term list of
 * suggested actions from raycast senses, a random powerup use, nearby memories recorded by human
 * players and AI memory volumes around the bot. It then shuffles the list and performs the first
 * entry. Human actions are shared between all bots through the static _AIMemoryContainer.
 * Progression tracking measures how long the bot has failed to move right, which both enables
 * extra wall probes and speeds up retries of climbing.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using com.syvefen.fra.scenes;
using com.syvefen.fra.model;
using com.syvefen.fra.gamePlay.ai;
using com.syvefen.fra.utils;
using com.syvefen.fra.gamePlay.objects;

namespace com.syvefen.fra.gamePlay.abilities {
    public class PlayerAbilityBotv2 : PlayerAbilityBot
    {
		 public enum EAIAction {
			INVALID = 0,
			UP,
			DOWN,
			POWERUP
		}


		 /// <summary>
		 /// Records an action together with the player's position at creation time. Nearby bots
		 /// replay it later.
		 /// </summary>
		 public class AIMemoryCell {
			public EAIAction _action = EAIAction.INVALID;
			public Player player;
			public Vector3 pos = Vector3.zero;

			public AIMemoryCell(EAIAction action, Player p) {
				_action = action;
				pos = p.transform.position;
				player = p;
			}

			public void DoAction(Player owner) {
				switch(_action) {
				case EAIAction.DOWN:
					owner.Down();
					break;
				case EAIAction.UP:
					owner.Up();
					break;
				case EAIAction.POWERUP:
					owner.UsePowerup();
					break;
				default:
					break;
				}
			}
		}

		List<AIMemoryVolume> _aiVolumes = new List<AIMemoryVolume> ();

		float _progression = 0;
		float _progressionTimer = 0;
		float _volumeCheckTimer = 0;
		float _timer;

		List<AIMemoryCell> _shortTermMemory = new List<AIMemoryCell>();
		public static List<AIMemoryCell> _AIMemoryContainer = new List<AIMemoryCell> ();

		/// <summary>
		/// Only non-bot actions are stored. Nothing here ever removes entries.
		/// </summary>
		public static void AddMemory(AIMemoryCell memory) {

			if (!memory.player.IsBot) {
				_AIMemoryContainer.Add (memory);
			}
		}

		void GatherAIMemoryVolumes() {
			_volumeCheckTimer -= Time.deltaTime;
			if (_volumeCheckTimer < 0) {

				AIMemoryVolume amv = AIMemoryVolume.Contains (Owner);
				if (amv) {
					//if exclusive -> clear the memory from other options
					if (amv && amv.ExclusiveAction) {
						_shortTermMemory.Clear ();
					}
					for (int i = 0; i < amv.AIAction.Count; ++i) {

						SuggestAction (amv.AIAction [i]);
					}
				}
				_volumeCheckTimer = Time.deltaTime;
			}
		}
        protected override void UpdateAI() {
			if (GameController.GameMode == GameMode.Onboarding) {
				return;
			}
			// Bots act only outside onboarding, when the game has started, while alive, and after
			// the first 1000 ms.
			if (!Owner.IsBot || !Owner.GameStarted || !Owner.Alive) {
				return;
			}
			if (Owner.CurrentTimeMs < 1000) {
				return;
			}
			CheckProgression ();
			UpdateMemories ();
        }

		void SuggestAction(EAIAction action) {
			_shortTermMemory.Add (new AIMemoryCell (action, Owner));
		}

		/// <summary>
		/// With no ground within 15 units above, the bot climbs. Otherwise it probes rightward in
		/// 10 equal steps down from the ceiling toward the bot. For a ceiling 5 units up, the
		/// probes run at 4.5, 4.0, … units above the bot, and the first free gap means climb if it
		/// lies above the bot. If every probe is blocked, it does not climb.
		/// </summary>
		bool ShouldClimb() {
			RaycastHit2D hit = Physics2D.Raycast(Owner.transform.position, Vector2.up, 15, GROUND_LAYERMASK);
			if (hit.collider == null) {
				return true;
			}

			Vector2 rp = hit.point;
			float diff = hit.point.y - Owner.transform.position.y;
			int step = 10;
			Vector2 upstep = new Vector2(0, -diff / step);

			for (int i = 0; i < step; ++i) {
				Vector2 potrp = rp + upstep * (i + 1);
				hit = Physics2D.Raycast(potrp, Vector2.right, 1.0f, GROUND_LAYERMASK);
				if (hit.collider == null) {
					return Owner.transform.position.y < (potrp.y);
				}
			}
			return false;
		}

		/// <summary>
		/// _progression only moves when x gains more than 0.1, so _progressionTimer counts the time
		/// since the last real forward progress.
		/// </summary>
		void CheckProgression() {
			if ( !Owner.GameStarted) {
				_progression = Owner.transform.position.x;
				return;
			}
			float progression = Owner.transform.position.x;
			if ( progression <= (_progression + 0.1f) ) {
				_progressionTimer += Time.deltaTime;
			}
			else {
				_progression = progression;
				_progressionTimer = 0;
			}
		}

		protected override void Update() {
			base.Update ();
		}

		void UpdateSenses() {

			// Five rightward 2-unit rays start just above the bottom of the body and step up by
			// 0.2. With y scale 1, they sit at about -0.29, -0.09, 0.11, 0.31 and 0.51 relative to
			// the centre.
			Vector3 o = new Vector3 (0, -Owner.transform.localScale.y * 0.5f + 0.01f, 0);
			int c = 5;
			float height = 1.0f / c;
			float dist = 2.0f;

			for (int i = 0; i < c; ++i) {
				o.y += height;
				RaycastHit2D hit = Physics2D.Raycast(Owner.transform.position + o, Vector2.right, dist, GROUND_LAYERMASK);
				// Once the bot has been stuck more than 0.1 s, a clear forward ray is followed by
				// short vertical probes one unit ahead, to catch thin ledges.
				if ( hit.collider == null && _progressionTimer > 0.1f) {
					hit = Physics2D.Raycast(Owner.transform.position + o + Vector3.right, -Vector2.up, height, GROUND_LAYERMASK);
					if (hit.collider == null) {
						hit = Physics2D.Raycast(Owner.transform.position + o + Vector3.right, Vector2.up, height, GROUND_LAYERMASK);
					}
				}
				if (hit.collider) {
					if (ShouldClimb()) {
						SuggestAction(EAIAction.UP);

					}
					SlideIfPossible (Vector3.up);
				}
			}
			float slamdist = 5;
			SlamIfPossible(Player.BREAKABLE_MASK, slamdist);
		}

		void SlamIfPossible(int mask, float dist) {

			// A breakable within the distance below while airborne suggests a downward slam.
			RaycastHit2D hit = Physics2D.Raycast (Owner.transform.position, new Vector2 (0, -1.0f), dist, mask );
			if (hit.collider) {
				if (!Owner.GroundHit.collider) {
					SuggestAction(EAIAction.DOWN);
				}
			}
		}

		Vector2 CrossProduct(Vector2 v) {
			// Rotates the vector a quarter turn clockwise; for example, (1,0) becomes (0,-1).
			return new Vector2 (v.y, -v.x);
		}

		void SlideIfPossible(Vector3 height) {
			if (Owner.CanSlam ()) {
				return;
			}

			Vector2 cross = CrossProduct (Owner.Slope);
			// A result pointing mostly upward, such as (0,1) from slope (-1,0), is replaced by
			// straight right.
			if (cross.y > 0.5f) {
				cross = Vector2.right;
			}

			RaycastHit2D hit = Physics2D.Raycast ( Owner.transform.position - Owner.Slope / 2 + height / 2, cross, 2.0f, GROUND_LAYERMASK);
			if ( hit.collider == null) {
				SuggestAction(EAIAction.DOWN);
			}
		}

		void UpdateMemories() {
			GatherMemories ();
		}

		void UpdateRandom() {
			
			if (_jumpTimer <= 0) {
				_jumpTimer = UnityEngine.Random.Range(5.5f, 10.5f);
			}
			// The range starts at 0.1, so the chance is 0.4/0.9 ≈ 44% per evaluation.
			if ( UnityEngine.Random.Range(0.1f, 1.0f) < 0.5f) {
				SuggestAction(EAIAction.POWERUP);
			}
		}

		void GatherGlobalMemory() {
			for (int i = 0; i < _AIMemoryContainer.Count; ++i) {
				AIMemoryCell memory = _AIMemoryContainer[i];
				if (memory.player == Owner) {
					continue;
				}

				//closeBy
				float dist = (memory.pos - Owner.transform.position).sqrMagnitude;
				// Squared distance is compared with a random threshold in [0,2), so memories
				// within about 1.41 units may be picked up, and closer ones more often.
				if (dist < UnityEngine.Random.Range(0, 2.0f)) {
					_shortTermMemory.Add(memory);
				}
			}
		}

		void GatherMemories() {
			
			_jumpTimer -= Time.deltaTime;
			_timer -= Time.deltaTime;
 			if ( _timer < 0) {
				_shortTermMemory.Clear ();
				UpdateSenses ();
				UpdateRandom ();
				GatherGlobalMemory ();


				GatherAIMemoryVolumes ();
				//Shuffle for random behavior 
				for (int i = 0; i < _shortTermMemory.Count; ++i) {
					// The swap target is drawn with an exclusive upper bound of Count-1.
					int r = UnityEngine.Random.Range (0, _shortTermMemory.Count - 1);
					if (i == r) {
						continue;
					}
					AIMemoryCell a = _shortTermMemory[r];
					_shortTermMemory[r] = _shortTermMemory[i];
					_shortTermMemory[i] = a;
				}

				if (_shortTermMemory.Count > 0) {
					_shortTermMemory[0].DoAction(Owner); 
				}
				// The next decision comes after 0 to 0.4 s. When the chosen action is UP and the
				// bot has been stuck over 0.75 s, it re-decides on the next frame.
				_timer = UnityEngine.Random.Range(0, 0.4f);
				if (_shortTermMemory.Count > 0 && _shortTermMemory[0]._action == EAIAction.UP) {
					
					if (_progressionTimer > 0.75f) {
						_timer = 0;
					}
				}
			 
			}
		}

    }
}
