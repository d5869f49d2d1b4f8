/*
 * Gives a powerup to a local player without one who enters the trigger, up to two times per
 * player. Once a non-bot player has used up those touches, the box shows its used sprite. Touches
 * are kept as one list entry per pickup and counted per player.
 */
using UnityEngine;
using System.Collections.Generic;
using com.syvefen.fra.powerups;
using com.syvefen.core.log;
using com.syvefen.fra.ui;

namespace com.syvefen.fra.gamePlay.objects {
	public class Box : MonoBehaviour
		
	{
		
		public static List<Box> Boxes = new List<Box>();
		
		SpriteRenderer _visual;

		public Sprite Used; 
		public const int MAX_TOUCHES = 2;
		List<Player> _PlayersTouched;
		
		PowerupPickupEffect _pickupEffect;

		public void Awake() {
			
			Boxes.Add(this);
			
			_PlayersTouched = new List<Player>();
			// Child objects named Visual and PickupEffect carrying these components are required,
			// or Awake throws.
			_visual = 		base.transform.Find("Visual").GetComponent<SpriteRenderer>();
			_pickupEffect = base.transform.Find("PickupEffect").GetComponent<PowerupPickupEffect>();
		}
		void OnDestroy() {
			
			Boxes.Remove(this);
		}
		public void Start ()
		{
			
		}
		
		public void Update ()
		{
			
		}
		  
		void SwapToUsed() {
			
			if(Used) {
				_visual.sprite = Used;
			}
			
		}
		
		int NumTouched(Player p) {
			
			int num = 0;
			// Counts duplicate entries, since a player is added once per pickup.
			for(int i = 0; i < _PlayersTouched.Count; i++) {
				if(p == _PlayersTouched[i]) {
					num++;
				}
			}
			
			return num;
		}
		
		void OnDrawGizmos() {
			
		}
		
		public void OnTriggerEnter2D(Collider2D collider)
		{
			
			Player player = collider.gameObject.GetComponent<Player>();
			if(player && player.IsLocalPlayer && player.PowerupInventory == -1) {
				
				if(NumTouched(player) < MAX_TOUCHES) {
					player.AddPowerup();
					_PlayersTouched.Add(player);
					if(player.MainPlayer) {
						_pickupEffect.PlayAnimation();
						GameplaySound.PlaySound(player, GameplaySound.ESound.PICKUP);
					}
				}

				
				// Checked after the add, so the second pickup swaps the sprite at once; bots never
				// trigger the swap.
				if(NumTouched(player) >= MAX_TOUCHES && !player.IsBot) {
					
					SwapToUsed();
					
				}
				
			}
			
		}
		
	}
}
