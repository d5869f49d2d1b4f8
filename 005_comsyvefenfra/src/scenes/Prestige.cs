/*
 * A scene offering to prestige the account. Awake shows the current and next prestige icons and,
 * using the power-up config, whether the next prestige unlocks a power-up. Start shows the confirm
 * button only at max level; otherwise it shows a red requirement line. Accepting sends
 * PrestigeUpRequest and unloads this scene, which it finds by parsing its own Unity scene name.
 */
using System;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
	public class Prestige : BaseScene 
	{
		public Button AreYouSureDialogButton;
		public Text InfoTextSubHeader;
		public Text DescriptionText;
		public SpriteMapper SpriteMapper;
		public Image CurrentPrestigeIcon;
		public Image NextPrestigeIcon;
		public GameObject PowerUpInPrestige;

		protected override void Awake()
		{
			var currentPrestige = Storage.Instance.PlayerAccount.Prestige;
			CurrentPrestigeIcon.sprite = SpriteMapper.GetPrestigeIcon(currentPrestige);
			NextPrestigeIcon.sprite = SpriteMapper.GetPrestigeIcon(currentPrestige + 1);
			// Checks prestige current+1, the level the request would reach, so a player at
			// prestige 2 sees whether prestige 3 has a power-up.
			var unlockNewPrestige = WillUnlockNewPowerUp(currentPrestige + 1);
			PowerUpInPrestige.SetActive(unlockNewPrestige);
		}

		protected override void Start () 
		{
			var isMaxLevel = Storage.Instance.PlayerAccount.IsMaxLevel();
			if (!isMaxLevel)
			{
                // With a configured max level of 50 this reads "LEVEL 50 NEEDED".
                DescriptionText.text = "LEVEL " + Config.Instance.AwardConfig.MaxLevel + " NEEDED";
				DescriptionText.color = Color.red;
				InfoTextSubHeader.text = "IT'S POSSIBLE TO PRESTIGE YOUR LEVEL. THIS MEANS YOU RESET YOUR LEVEL TO 1 AND EARN NEW REWARDS AS YOU LEVEL UP";
			}
			AreYouSureDialogButton.gameObject.SetActive(isMaxLevel);
		}
		
		public void OnPrestigeAccept()
		{
			SocialServer.Instance.SendRequest(new PrestigeUpRequest());			
			// The parse ignores case but throws ArgumentException if the scene name matches no
			// LoadableScene member.
			ChangeScene.LoadableScene scene = (ChangeScene.LoadableScene)Enum.Parse(typeof(ChangeScene.LoadableScene), gameObject.scene.name, true);
			ChangeScene.UnloadScene(scene);
		}
		
		private bool WillUnlockNewPowerUp(int newPrestige)
		{
			return Config.Instance.PowerupConfig.ContainsPrestigePowerUp(newPrestige);
		}
	}
}
