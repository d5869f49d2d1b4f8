/*
 * Reference-counts skeleton attachments that powerups put on the player, keyed by powerup ITEMID,
 * so that a slot is cleared only when its last holder removes it. Start caches the owner's
 * skeleton, so Owner must be set by then. Add and remove do nothing until the skeleton exists. On
 * death, every slot with a positive count is emptied.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.scenes;
using com.syvefen.fra.config;
using com.syvefen.fra.utils;
using com.syvefen.fra.powerups;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using com.syvefen.fra.spine;
 
namespace com.syvefen.fra.gamePlay.abilities {
	public class PlayerAbilityAttachments : PlayerAbility {
		
		private Spine.Skeleton _playerSkeleton;

		/// <summary>
		/// The count of active attachments per ITEMID. The location is recorded only on the first
		/// add of an ITEMID.
		/// </summary>
		Dictionary<int, int> PowerupAttachmentCounters = new Dictionary<int, int>();
		Dictionary<int, string> PowerupAttachmentLocations = new Dictionary<int, string>();

		public PlayerAbilityAttachments()
		{
		}
		
		protected override void Start()
		{
			base.Start();
			_playerSkeleton = Owner.Spine.GetSkeleton();
		}

		protected override void Update()
		{
		base.Update();
		}
		
		public override void OnPlayerKilled() {
			if(_playerSkeleton != null) {
				foreach (int p in PowerupAttachmentLocations.Keys) {
					string s = string.Empty;
                    if (PowerupAttachmentLocations.TryGetValue(p, out s)) {
						int c = -1;
						if (PowerupAttachmentCounters.TryGetValue(p, out c)) {
							if (c > 0) {
								// The counters are left unchanged here, so later RemoveAttachment
								// calls keep decrementing them.
								_playerSkeleton.SetAttachment(s, null);
							}
						}
					}
				}
			}
		}

		public override void AddAttachment(string location, string attachment, Powerup p) {
			if(_playerSkeleton == null) {
				return;
			}
			if(PowerupAttachmentCounters.ContainsKey(p.ITEMID)) {
				PowerupAttachmentCounters[p.ITEMID] += 1;
			}
			else {
				PowerupAttachmentCounters.Add(p.ITEMID, 1);
				PowerupAttachmentLocations.Add(p.ITEMID, location);
			}
			// Trace: item 4 is added twice, giving count 2. One remove gives 1 and the attachment
			// stays. A second remove gives 0 and the slot is cleared.
			_playerSkeleton.SetAttachment(location, attachment);
		}
		
		public override void RemoveAttachment(string location, Powerup p) {
			if(_playerSkeleton == null) {
				return;
			}
			if(!PowerupAttachmentCounters.ContainsKey(p.ITEMID)) {
				Debug.LogWarning("Attachment from Powerup " + p.ITEMID + "   was never attached " + location);
			}
			else {
			PowerupAttachmentCounters[p.ITEMID] -= 1;
			if(PowerupAttachmentCounters[p.ITEMID] <= 0) {
				// The location passed in is cleared, not the one stored on the first add.
				_playerSkeleton.SetAttachment(location, null);
				if(PowerupAttachmentCounters[p.ITEMID] < 0) {
					Debug.LogWarning("PowerupAttachmentCounters[p.ITEMID] less than 0");
				}
			}
		}
	}
}
}
