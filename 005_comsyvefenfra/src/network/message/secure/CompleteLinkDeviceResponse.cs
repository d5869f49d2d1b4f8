/*
 * Reacts to the result of completing a device link: on success it sets a PlayerPrefs flag once and
 * shows a dialog whose OK quits the app, and on failure it maps error codes 1 to 7 to error
 * dialogs.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.ui;
using UnityEngine;

namespace com.syvefen.fra.network.message.secure
{
	public class CompleteLinkDeviceResponse : Response
	{
		public CompleteLinkDeviceResponse() : base()
		{

		}

		public override void Execute()
		{
			// Unity's GetInt returns 0 for a missing key, so the first success passes this check;
			// setting the flag to 1 before the dialog means a repeated success shows no second
			// dialog.
			if(PlayerPrefs.GetInt("MarkPlayerPrefsForDeletion") != 1)
			{
				PlayerPrefs.SetInt("MarkPlayerPrefsForDeletion", 1);

				ModalDialogue.CreateForceYes("Success", "Press OK to log in with your newly linked account!", () => 
				{
					Application.Quit();
				});
			}
		}

		public override void ExecuteFailed()
		{
			// An error code outside 1 to 7 shows no dialog.
			if(ErrorCode == 1)
				ModalDialogue.CreateForceYes("Error", "Invalid player data", null);
			else if(ErrorCode == 2)
				ModalDialogue.CreateForceYes("Error", "Incorrect code or used too long to link. Please try linking again", null);
			else if(ErrorCode == 3)
				ModalDialogue.CreateForceYes("Error", "Player mismatch. Please try again", null);
			else if(ErrorCode == 4)
				ModalDialogue.CreateForceYes("Error", string.Format("You already have linked {0}", Application.platform), null);
			else if(ErrorCode == 5)
				ModalDialogue.CreateForceYes("Error", "You must have another Game Service connected to your account in addition to this", null);
			else if(ErrorCode == 6)
			{
				// Code 6 names the platform's game service and falls back to "Game Service" on
				// platforms other than Android and iPhone.
				string id = "Game Service";
				if(Application.platform == RuntimePlatform.Android)
					id = "Google Play Games";
				else if(Application.platform == RuntimePlatform.IPhonePlayer)
					id = "Game Center";
				ModalDialogue.CreateForceYes("Error", string.Format("Please re-login to {0}, and try again", id), null);
			}
			else if(ErrorCode == 7)
			{
				ModalDialogue.CreateForceYes("Error", string.Format("You cannot link {0} twice", Application.platform), null);
			}
		}
	}
}
