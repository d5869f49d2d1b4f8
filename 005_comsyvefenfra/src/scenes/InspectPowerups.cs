/*
 * Lists a player's powerups with icon, name and info button. The scene reads its data from the
 * static PlayerName and Powerups, which must be set before it starts, and rebuilds the list when a
 * party member changes outfit.
 */
using com.syvefen.core.log;
using com.syvefen.fra.config;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes.shop;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
	public class InspectPowerups : BaseScene
	{
		public GameObject PowerupPrefab;

		public Text PlayerNameText;
		public Transform PowerupContainer;

		public static string PlayerName;
		public static List<int> Powerups;

		protected override void Start()
		{
			base.Start();
			SetData(PlayerName, Powerups);
		}

		public void SetData(string playerName, List<int> powerups)
		{
			PlayerNameText.text = playerName;
			for (int i = 0; i < powerups.Count; i++)
			{
				var powerupId = powerups[i];
				// Zero marks an empty powerup slot and gets no entry.
				if (powerupId == 0)
				{
					continue;
				}
				var obj = Instantiate(PowerupPrefab);
				obj.transform.SetParent(PowerupContainer, true);
				// Parenting keeps world position, so the scale is reset to one afterwards.
				obj.transform.localScale = Vector3.one;
				ShopProduct product;
				if (Shop.GetPowerup(powerupId, out product))
				{
	    		GetComponentInChildrenExcludeSelf<Image>(obj.transform).sprite = product.GetIcon();
					obj.GetComponentInChildren<Text>().text = product.GetName();
	    		obj.GetComponentInChildren<ShopInfoButton>().Product = product;
				}
				else {
					// An unknown id still leaves a blank entry in the container.
					Loggers.Config.Warn("Powerup not found in shop products: {0}", powerupId);
				}
			}
		}

		private T GetComponentInChildrenExcludeSelf<T>(Transform targetTransform) where T : Component
		{
			// GetComponentsInChildren also returns components on the target itself, so the loop
			// takes the first one found on a child, or null if there is none.
			T[] componentsInChildren = targetTransform.GetComponentsInChildren<T>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				if (componentsInChildren[i].transform != targetTransform)
				{
					return componentsInChildren[i];
				}
			}
			return null;
		}

		public void OnPlayerUpdatedOutfit(string playerId, List<int> powerups)
		{
			if (PartyModule.Instance.InParty()) {
				var member = PartyModule.Instance.GetParty().GetPlayer(playerId);
				
				if (member != null) {
					for (int i = PowerupContainer.childCount - 1; i >= 0; i--)
					{
						Destroy(PowerupContainer.GetChild(i).gameObject);
					}
					
					SetData(member.username, powerups);
				}
			}
		}
	}
}
