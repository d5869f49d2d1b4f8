/*
 * Handles the reply to linking a platform game service account. A reply with Success false and a
 * failed request both run the same Failed path. That path clears the account's link flag for the
 * current platform and shows a dialogue explaining the problem. When the server also returns an
 * existing account id and token, the player is offered a two-step confirmation to switch to that
 * account.
 */
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.ui;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.network.message
{
	public class RegisterGameServiceResponse : Response
	{
		[JsonProperty("s")] public bool Success;
		[JsonProperty("p")] public string ErrorString;
		[JsonProperty("h")] public string ExistingAccountId;
		[JsonProperty("i")] public string ExistingAccountToken;

		public RegisterGameServiceResponse()
		{

		}

		public override void Execute()
		{
			Loggers.GameServices.Info("Register game services success: {0}", Success);
			if(!Success)
			{
				Failed();
			}
		}

		public override void ExecuteFailed()
		{
			base.ExecuteFailed();

			Failed();
		}

		private void Failed()
		{
			// Only Android and iPhone clear a flag. On other platforms no flag changes.
			switch(Application.platform)
			{
			case RuntimePlatform.Android :
				Storage.Instance.PlayerAccount.SetBackEndGoogleId = false;
				break;
			case RuntimePlatform.IPhonePlayer :
				Storage.Instance.PlayerAccount.SetBackEndAppleId = false;
				break;
			}
				
			string platformStringified = "Game Center";
			if(Application.platform == RuntimePlatform.Android)
			{
				platformStringified = "Play Services";
			}

			// The dialogues treat ErrorString as the name of the account already holding the link.
			// Without it, a generic message asks whether the service was linked elsewhere.
			if(ErrorString != null)
			{
				if(ExistingAccountId != null && ExistingAccountToken != null)
				{
					//This is just to offer the option of re-linking an account. 
					string modalMessage = string.Format("Found the account {0} with your {1} info. Do you want to login with that account?", ErrorString, platformStringified);
					ModalDialogue.Create("Re-Login", modalMessage, ()=>
						{
							string conformationWarning = string.Format("Are you completely sure? This account: {0} will be lost.", Storage.Instance.PlayerAccount.Username + "#" + Storage.Instance.PlayerAccount.UsernameCode);

							ModalDialogue.Create("Warning!", conformationWarning, ()=>
								{
									// The second confirmation wipes all PlayerPrefs and then puts
									// the old id and token into the account. The final dialogue
									// asks for a restart and quits the app when it is dismissed.
									PlayerPrefs.DeleteAll();
									var playerAccount = Storage.Instance.PlayerAccount;
									playerAccount.PlayerId = ExistingAccountId;
									playerAccount.AuthToken = ExistingAccountToken;

									ModalDialogue.CreateForceYes("Success", string.Format("Restart the game! You are now logged in with your old account {0}", ErrorString), ()=>
										{
											Application.Quit();
										});

								}, null, null);

						}, null, null);
				}
				else
				{
					ModalDialogue.CreateForceYes (platformStringified + " Error", string.Format("Could not connect your {0} account. It is already linked to the Fun Run Arena {1} account", platformStringified, ErrorString));
				}
			} 
			else
			{
				ModalDialogue.CreateForceYes (platformStringified + " Error", string.Format("Could not connect your {0} account. Have you already linked it to another Fun Run Arena account?", platformStringified));
			}
		}
	}
}
