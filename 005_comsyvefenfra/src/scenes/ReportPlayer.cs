/*
 * An overlay for reporting the player in TargetPlayerId. Start asks the server for the remaining
 * report count and hides the button and reason picker until it arrives. SuccessCallback stores the
 * status, and RefreshWithCurrentStatus reveals the controls when reports remain. Prev and Next
 * cycle an index that maps to ReportReasons by adding 100. ReportThisPlayer sends type 1 with the
 * current game mode and unloads the overlay.
 */
using System;
using com.syvefen.fra.config;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.core.network.json;

namespace com.syvefen.fra.scenes
{
	public class ReportPlayer : BaseScene 
	{
		/// <summary>
		/// Static so the caller can set it before loading the overlay, as
		/// PlayerInfoPostGame.OnReport does.
		/// </summary>
		public static string TargetPlayerId;
		private ReportStatus _currentStatus;
		public Text StatusText;
		public Button ReportButton;
		private int _selectedReasonIndex;
		public GameObject ReasonContainer;
		public Text ReasonText;

		protected override void Start ()
		{
			base.Start();

			SocialServer.Instance.SendRequest(new Request(FraRequestTypes.Normal.GetRemainingReports));
			RefreshWithCurrentStatus();
			// Status is still null here, so the controls stay hidden until the remaining-reports
			// response shows them.
			ReportButton.gameObject.SetActive(false);
			ReasonContainer.SetActive(false);
			UpdateReason();
		}

		public void ReportThisPlayer()
		{
			int reportType = 1;
			SocialServer.Instance.SendRequest(
				new ReportPlayerRequest(TargetPlayerId, reportType, (ReportReasons)(_selectedReasonIndex+100), GameController.GameMode));
				
			ChangeScene.UnloadScene(ChangeScene.LoadableScene.ReportOverlay);
		}
		
		private void RefreshWithCurrentStatus()
		{
			if (_currentStatus == null)
			{
				StatusText.text = "Getting Report Status";
				return;
			}
			// A null count is treated the same as zero and falls through to the unlock timer.
			if (_currentStatus.RemainingReports != null && _currentStatus.RemainingReports > 0) 
			{
				StatusText.text = "Reports left " + _currentStatus.RemainingReports;
				ReportButton.gameObject.SetActive(true);
				ReasonContainer.SetActive(true);
			} 
			else if (_currentStatus.TimeToNextUnlock != null)
			{
				// The raw value is divided by 1000 before formatting, so 90000 is passed as 90.
				StatusText.text = "New Reports in " + StringUtils.FormatTime(_currentStatus.TimeToNextUnlock.Value / 1000L);
			}
			else
			{
				StatusText.text = "Cannot Report at this time";
			}
		}
		
		public override void SuccessCallback(Response response)
		{
			base.SuccessCallback(response);

			if (response is RequestRemainingReportsResponse)
			{
				_currentStatus = ((RequestRemainingReportsResponse) response).CurrentReportStatus;
				RefreshWithCurrentStatus();
			}
		}
		
		public void PrevReason()
		{
			_selectedReasonIndex--;
			if (_selectedReasonIndex < 0)
			{
				// Wraps to the last index; index i means ReportReasons value i+100, so the range
				// follows the enum's member count.
				_selectedReasonIndex = Enum.GetNames(typeof(ReportReasons)).Length-1;
			}
			UpdateReason();
		}
		
		public void NextReason()
		{
			_selectedReasonIndex++;
			if (_selectedReasonIndex >= Enum.GetNames(typeof(ReportReasons)).Length)
			{
				_selectedReasonIndex = 0;
			}
			UpdateReason();
		}
		
		private void UpdateReason()
		{
			// Index 0 maps to value 100; OffensiveLanguage gets spaced text, and every other
			// reason shows its enum name.
			ReportReasons reason = (ReportReasons)(_selectedReasonIndex+100);
			string reasonText;
			switch(reason)
			{
				case ReportReasons.OffensiveLanguage:
					reasonText = "OFFENSIVE LANGUAGE";
					break;
				default:
					reasonText = reason.ToString();break;
			}
			ReasonText.text = reasonText;
		}
	}
}
