/*
 * Breaks the object when a slamming player touches it, then chains the break to nearby breakables
 * with a delay proportional to distance. Each breakable registers in a static list on Awake. In
 * Start it collects every other registered breakable within CascadeDistance, so its neighbour list
 * holds only those registered by then. Breaking hides the sprite and collider, plays a particle
 * effect and notifies registered powerups through OnStuckBreak. It also starts a two-second timer
 * that then removes the effect, and the object too when it has no Broken sprite.
 */
using UnityEngine;
using System.Collections.Generic;
using com.syvefen.fra.powerups;
using com.syvefen.core.log;
using com.syvefen.fra.utils;
using com.syvefen.fra.gamePlay.abilities;
using System.Linq;

namespace com.syvefen.fra.gamePlay.objects {
	public class Breakable : MonoBehaviour
	{
		public static List<Breakable> Breakables = new List<Breakable>();
		public GameObject BreakEffect;
		ParticleSystem _breakEffect;
		public SpriteRenderer Broken;
		
		bool _broken = false;
		float _timer = 0;
		
		public float CascadeTimer {
			get {
				return _cascadeTimer;
			}
			// A timer at zero or below takes the new value, while a running one only shortens, so
			// the earliest cascade to arrive decides when this object breaks. Example: 0.8 then
			// 0.5 leaves 0.5.
			set {
				if(_cascadeTimer <= 0) {
					_cascadeTimer = value;
				} else {
					_cascadeTimer = Mathf.Min(_cascadeTimer, value);
				}
			}
		}
		SpriteRenderer _renderer;
		Collider2D _collider;
		
		float _cascadeTimer = 0;
		public float CascadeSpeed = 1.0f;
		public float CascadeDistance = 1.0f;
		List<Breakable> _cascadeList = new List<Breakable>();
		
		bool _inproperPlacement = false;
		float _inproperPlacementDist = 0;
		
		public void AddNotify(Powerup p) {
			
			// Powerups added here get OnStuckBreak when this object breaks; the list is never
			// cleared.
			PowerupNotifyList.Add(p);
				
		}
		void CheckNotify() {
			
			for(int i = 0; i < PowerupNotifyList.Count; i++) {
				
				PowerupNotifyList[i].OnStuckBreak();
				
			}
			
		}
		
		List<Powerup> PowerupNotifyList = new List<Powerup>();
		
		public void Awake() {
			
			_renderer = GetComponent<SpriteRenderer>();
			
			_collider = GetComponent<Collider2D>();

			Breakables.Add(this);
		}
		
		public void Start ()
		{
			
			if(Broken != null) {
				Broken.enabled = false;
			}
			
			for(int i = 0; i < Breakables.Count; i++) {
				
				// Squared lengths are compared to skip a square root. Example: CascadeDistance 1.5
				// compares against 2.25.
				if((Breakables[i].transform.position - transform.position).sqrMagnitude < (CascadeDistance * CascadeDistance))  {
					
					// This object is in the list too, at distance zero, so it passes the distance
					// test and is skipped here.
					if(Breakables[i] == this) continue;

					_cascadeList.Add(Breakables[i]);
					
				}
				 
				
			}
			
		}
		
		/// <summary>
		/// Probes right for a terrain surface within half the width plus 0.5. If nothing is hit,
		/// it probes back left from that point. The result is flagged when the hit normal fails the
		/// slam check.
		/// </summary>
		void EDITORONLY_CheckInproperPlacement() {
			
			_inproperPlacement = false;
			
			BoxCollider2D bc = GetComponent<BoxCollider2D>();
			float width = bc.size.x * 0.5f + 0.5f;
			RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.right, width, Player.TERRAIN_MASK);
			_inproperPlacementDist = width;
			
			if(hit.collider) {
				
				if(!PlayerAbilitySlam.CheckNormalForSlaming(hit.normal)) {
					
					_inproperPlacement = true;
					
				}
				
			} else {
				
				hit = Physics2D.Raycast(transform.position + (Vector3.right * width), Vector2.left, width, Player.TERRAIN_MASK);
				
				if(hit.collider) {
					
					if(!PlayerAbilitySlam.CheckNormalForSlaming(hit.normal)) {
						
						_inproperPlacement = true;
						
					}
					
				}
				
			}

		}
		void OnDestroy() {

			Breakables.Remove(this);
			
		}
		
		void OnDrawGizmos() {
			

			
		}
		
		public void Update ()
		{
			
			// Cascade countdown; Break runs when the delay set by a neighbour runs out.
			if(_cascadeTimer > 0) {
				
				_cascadeTimer -= Time.deltaTime;
				if(_cascadeTimer <= 0) {
					Break();
				}
			}
			
			if(_timer > 0) {
				
				_timer -= Time.deltaTime;
				
				if(_timer <= 0) {
					
					if(_breakEffect) {

						GameObject.Destroy(_breakEffect.gameObject);
					}
					
					// With a Broken sprite the object stays and shows it; without one it is
					// destroyed along with the effect.
					if(!Broken) {
						GameObject.Destroy(gameObject);
					}
					
				}
			}
			
		}
		
		void OnPlayerHit(Collider2D __collider, Collision2D __collision) {
			
			// Exactly one argument is non-null, depending on whether the trigger or the collision
			// handler called.
			Player p = __collider != null ? __collider.gameObject.GetComponent<Player>() : __collision.gameObject.GetComponent<Player>();
			if(!p)
				return;
			
			if(p.IsSlamming(false)) {
				Break();
			}
			
		}

		

		
		public void Break() {
			
			// This guard makes repeated calls do nothing, so cascades passing back between
			// neighbours stop.
			if(_broken)
				return;
			
			_breakEffect = ((GameObject)GameObject.Instantiate(BreakEffect)).GetComponent<ParticleSystem>();
			if(_breakEffect) {
				_breakEffect.transform.position = transform.position;
				_breakEffect.Play();
			}
			
			_collider.enabled = false;
			
			if(Broken != null) {
				Broken.enabled = true;
			}
			_renderer.enabled = false;
			
			// Two seconds after breaking, Update clears the effect and possibly this object.
			_timer = 2.0f;
			_broken = true;
			
			CheckCascade();
			CheckNotify();
		}
		void CheckCascade() {
			
			if(CascadeDistance > 0) {
				for(int i = 0; i < _cascadeList.Count; i++) {
					
					// Neighbours destroyed since Start are skipped.
					if(_cascadeList[i] != null) {
						
						Vector3 dir = _cascadeList[i].transform.position - transform.position;
						
						// The delay is distance divided by speed. Example: a neighbour 2 units
						// away with CascadeSpeed 4 breaks 0.5 s later.
						float time = dir.magnitude * (1 / CascadeSpeed);
						
						_cascadeList[i].CascadeTimer = time;
						
					}
					
				}

			}

		}
		
		public void OnTriggerEnter2D(Collider2D col) {
			
			// Only objects on layers 8 and 9 are passed on for the slam check.
			if(col.gameObject.layer == 8 || col.gameObject.layer == 9) {
				OnPlayerHit(col, null);
			}
		}
		public void OnCollisionEnter2D(Collision2D col) {
				
			if(col.gameObject.layer == 8 || col.gameObject.layer == 9) {
				OnPlayerHit(null, col);
			}
		}
		
	}
}
