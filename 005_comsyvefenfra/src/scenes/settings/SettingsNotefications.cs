/*
 * Shows notification settings as ON/OFF text labels. Each handler flips one flag in
 * Storage.Instance.Settings and then calls UpdateButtonText, which rewrites all five labels from
 * the stored values. None of these toggles marks anything for server sync.
 */
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.fra.model;
using com.syvefen.fra.gameServices;

namespace com.syvefen.fra.scenes.settings
{
	public class SettingsNotefications : MonoBehaviour
	{
		public Text GameInviteText = null;
		public Text FriendRequestText = null;
		public Text TimersText = null;
		public Text GeneralUpatesText = null;
		public Text GameInvitesIngameText = null;
	
		// Use this for initialization
		void Start () 
		{
			// Fills the labels once from the stored values when the object starts.
			UpdateButtonText();
		}
		
		// Update is called once per frame
		void Update () 
		{
		}

		public void ToggleGameInvitesDropdown()
		{
			Storage.Instance.Settings.DropdownDuringGameplay = !Storage.Instance.Settings.DropdownDuringGameplay;
			UpdateButtonText();
		}

		public void ToggleGeneralNotification()
		{
			Storage.Instance.Settings.NotificationsEnabled = !Storage.Instance.Settings.NotificationsEnabled;
			UpdateButtonText();
			
		}

		public void ToggleTimerReminders()
		{
			Storage.Instance.Settings.ArenaNotificationsEnabled = !Storage.Instance.Settings.ArenaNotificationsEnabled;
			UpdateButtonText();
		}

		public void ToggleFriendRequest()
		{
			Storage.Instance.Settings.FriendRequestNotificationsEnabled = !Storage.Instance.Settings.FriendRequestNotificationsEnabled;
			UpdateButtonText();
		}
		public void ToggleGameInvites()
		{
			Storage.Instance.Settings.GameInviteNotificationsEnabled = !Storage.Instance.Settings.GameInviteNotificationsEnabled;
			UpdateButtonText();
		}

		/// <summary>
		/// Reads every flag on each call so the labels match Storage even if another screen changed
		/// them. For example, GameInviteNotificationsEnabled false gives "OFF".
		/// </summary>
		private void UpdateButtonText()
		{
			GameInviteText.text = Storage.Instance.Settings.GameInviteNotificationsEnabled ? "ON" : "OFF";
			FriendRequestText.text = Storage.Instance.Settings.FriendRequestNotificationsEnabled ? "ON" : "OFF";
			TimersText.text = Storage.Instance.Settings.ArenaNotificationsEnabled ? "ON" : "OFF";
			GeneralUpatesText.text = Storage.Instance.Settings.NotificationsEnabled ? "ON" : "OFF";

			GameInvitesIngameText.text = Storage.Instance.Settings.DropdownDuringGameplay ? "ON" : "OFF";
		}
	}
}
