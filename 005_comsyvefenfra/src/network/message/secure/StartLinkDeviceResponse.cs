/*
 * Result of starting a device link: on success it only logs and leaves the token to display and
 * its remaining seconds on the response, and on failure codes 1 to 3 each show an error dialog.
 */
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.ui;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.network.message.secure
{
	public class StartLinkDeviceResponse : Response
	{
		[JsonProperty("a")]
		public string TokenToDisplay;

		[JsonProperty("b")]
		public int SecondsRemaining;

		
		public StartLinkDeviceResponse() : base()
		{

		}

		public override void Execute()
		{
			Loggers.System.Info("Got start link device response");
		}

		public override void ExecuteFailed()
		{
			// Error codes other than 1, 2 and 3 show no dialog.
			if(ErrorCode == 1)
				ModalDialogue.CreateForceYes("Error", "Please restart the app and try again", null);
			else if(ErrorCode == 2)
			{
				// Code 2 picks the service name by platform: Google Play Games on Android, Game
				// Center on iPhone, and "Game Service" elsewhere.
				string id = "Game Service";
				if(Application.platform == RuntimePlatform.Android)
					id = "Google Play Games";
				else if(Application.platform == RuntimePlatform.IPhonePlayer)
					id = "Game Center";
				ModalDialogue.CreateForceYes("Error", string.Format("Your Account has no {0} currently linked. Please link account and try again.", id), null);
			}
			else if(ErrorCode == 3)
			{
				string id = "Game Service";
				if(Application.platform == RuntimePlatform.Android)
					id = "Game Center";
				else if(Application.platform == RuntimePlatform.IPhonePlayer)
					id = "Google Play Games";
				ModalDialogue.CreateForceYes("Error", string.Format("Your Account has already {0} linked.", id), null);
			}
		}
	}
}
