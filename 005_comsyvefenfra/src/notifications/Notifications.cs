/*
 * Schedules local reminder notifications and handles incoming push notifications through the
 * UTNotifications manager. Init creates one instance, which subscribes to registration, receive
 * and click events, initializes the manager and cancels any pending notifications. When the app
 * pauses, ScheduleLocalNotifications runs a fixed series of checks against Storage.Instance,
 * unless the player is in a purchase, video, achievements or social-sharing flow. When the app
 * resumes, everything scheduled is cancelled. Each check passes its delay through
 * GetNotificationTime, which moves night-time delivery to the following morning. The event
 * handlers read a "custom" JSON payload to record party invites and report analytics.
 */
using System;
using System.Collections.Generic;
using com.syvefen.core.log;
using com.syvefen.fra.analytics;
using com.syvefen.fra.map;
using com.syvefen.fra.model;
using com.syvefen.fra.network.message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace com.syvefen.fra.notifications
{
	public class Notifications
	{
		private static Notifications _instance;
		/// <summary>
		/// Marks analytics ids of local notifications, so a clicked reminder reports ids such as
		/// "LN:FreeCoins" in OnNotificationClicked.
		/// </summary>
		private string AnalyticsPrefix = "LN:";

		/// <summary>
		/// Private so that Init is the only way to create the instance; the event subscriptions
		/// therefore happen once per process.
		/// </summary>
		private Notifications()
		{
			Loggers.Notification.Trace("Starting notification module.");

			//Register events.
			UTNotifications.Manager.Instance.OnSendRegistrationId += OnSendRegistrationId;
			UTNotifications.Manager.Instance.OnNotificationsReceived += OnNotificationsReceived;
			UTNotifications.Manager.Instance.OnNotificationClicked += OnNotificationClicked;

			//Initialize
			UTNotifications.Manager.Instance.Initialize(true, 0, false);

			//Clear old notifications (could have been opened)
			UTNotifications.Manager.Instance.CancelAllNotifications();
		}

		/// <summary>
		/// Idempotent: later calls keep the existing instance and its event subscriptions.
		/// </summary>
		public static void Init()
		{
			if (_instance == null)
				_instance = new Notifications();
		}


		/// <summary>
		/// Does nothing before Init. Pausing while one of the four listed activities is in progress
		/// schedules nothing, because the player is expected to return.
		/// </summary>
		public static void OnApplicationPause(bool paused)
		{
			if (_instance != null)
			{
				if (paused)
				{
					PlayerAccount account = Storage.Instance.PlayerAccount;
					if (account.CurrentlyDoingIAP
					    || account.CurrentlyWatchingVideo
					    || account.CurrentlyWatchingAchievements
					    || account.CurrentlySharingSocialMedia)
						return;

					_instance.ScheduleLocalNotifications();
				}

				else
				{
					// Resuming cancels everything, so the next pause reschedules from current
					// state instead of stacking duplicates.
					UTNotifications.Manager.Instance.CancelAllNotifications();
				}
			}
		}

		/// <summary>
		/// Each check applies its own settings flag and preconditions, so any subset of reminders
		/// may be scheduled. The order only affects the sequence of ScheduleNotification calls.
		/// </summary>
		public void ScheduleLocalNotifications()
		{
			CheckForUnclaimedConsecutiveLogin();
			NextDailyReady();
			AllDailiesReady();
			OnboardingPush();
			NewZoneOpen();
			ClanBoostTimerCheck();
			CheckUnclaimedChallenges();
		}

		/// <summary>
		/// Needs notifications enabled and a current consecutive login. Seconds are truncated, so
		/// an unlock 2h30m away gives 9000. A streak above 4 (5 or more) gets the spins message,
		/// and a shorter streak gets the coins message.
		/// </summary>
		private void CheckForUnclaimedConsecutiveLogin()
		{
			if (!Storage.Instance.Settings.NotificationsEnabled)
				return;

			PlayerAccount playerAccount = Storage.Instance.PlayerAccount;
			ConsecutiveLogin consecutiveLogin = playerAccount.CurrentConsecutiveLogin;

			if (consecutiveLogin == null)
				return;

			DateTime nextRewardTime = playerAccount.NextConsecutiveLoginUnlockAt;
			int secondUntilNextDailyReward = (int)(nextRewardTime - DateTime.UtcNow).TotalSeconds;

			// An unlock time already in the past, or under one second away, schedules nothing.
			if (secondUntilNextDailyReward > 0)
			{
				int notificationTime = GetNotificationTime(secondUntilNextDailyReward);

				if (playerAccount.ConsecutiveLoginCount > 4)
				{
					UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena", "Claim your spins", 0,
						new Dictionary<string, string> {{"analyticId", AnalyticsPrefix + "FreeSpins"}});
				}
				else
				{
					UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena", "Get some free coins", 0,
						new Dictionary<string, string> {{"analyticId", AnalyticsPrefix + "FreeCoins"}});
				}
			}
		}
		
		
		/// <summary>
		/// Applies only after onboarding (OnboardingState is null), when a next unlock is at least
		/// one second away and at least one daily challenge has been claimed.
		/// </summary>
		private void NextDailyReady()
		{
			if (!Storage.Instance.Settings.DailyChallengeNotificationsEnabled)
				return;

			if (Storage.Instance.OnboardingState != null)
				return;
			
			if (Storage.Instance.DailyChallengeState.SecondsUntilNextUnlock < 1)
				return;

			if (Storage.Instance.DailyChallengeState.DailyChallenges == null)
				return;

			int claimCount = 0;
			foreach (int difficulty in Storage.Instance.DailyChallengeState.DailyChallenges.Keys)
			{
				DailyChallengeInfo challenge = Storage.Instance.DailyChallengeState.DailyChallenges[difficulty];
				if (challenge.IsClaimed())
					claimCount += 1;
			}

			if (claimCount > 0)
			{
				int notificationTime = GetNotificationTime((int)Storage.Instance.DailyChallengeState.SecondsUntilNextUnlock);
				UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena", "A new quest is ready", 0,
					new Dictionary<string, string> {{"analyticId", AnalyticsPrefix + "OneNewQuestReady"}});
			}
		}

		/// <summary>
		/// Needs at least two claimed daily challenges. Each claimed challenge beyond the first
		/// adds 8 hours after the next unlock: with 3 claimed and 600 s to go, the delay is 600 + 2
		/// × 28800 = 58200 s.
		/// </summary>
		private void AllDailiesReady()
		{
			if (!Storage.Instance.Settings.DailyChallengeNotificationsEnabled)
				return;

			if (Storage.Instance.OnboardingState != null)
				return;
			
			if (Storage.Instance.DailyChallengeState.DailyChallenges == null)
				return;

			int claimCount = 0;
			foreach (int difficulty in Storage.Instance.DailyChallengeState.DailyChallenges.Keys)
			{
				DailyChallengeInfo challenge = Storage.Instance.DailyChallengeState.DailyChallenges[difficulty];
				if (challenge.IsClaimed())
					claimCount += 1;
			}

			if (claimCount < 2)
				return;

			int secondUntilRestZones = (int)Storage.Instance.DailyChallengeState.SecondsUntilNextUnlock;
			secondUntilRestZones += (claimCount - 1) * 8 * 60 * 60;

			int notificationTime = GetNotificationTime(secondUntilRestZones);
			UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena", "All your quests are ready", 2,
				new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "AllQuestReady" } });
		}

		/// <summary>
		/// Applies only while onboarding is active. Each recognized state schedules one message a
		/// day (86400 s) out. LongLastingNotifications runs afterwards even when the state matches
		/// none of the branches.
		/// </summary>
		private void OnboardingPush()
		{
			if (!Storage.Instance.Settings.NotificationsEnabled)
				return;

			if (Storage.Instance.OnboardingState == null)
				return;

			int state = Storage.Instance.OnboardingState.GetCurrentOnboardingState();

			if (state == OnboardingState.Movement)
			{
				// 12 * 60 * 60 * 2 is 86400 seconds, one day.
				int notificationTime = GetNotificationTime(12 * 60 * 60 * 2);	
				UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena", "Try to beat the bear", 0,
					new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "BeatTheBear" } });
			}
			else if (state == OnboardingState.WaitingForName)
			{
				int notificationTime = GetNotificationTime(12 * 60 * 60 * 2);	

				if (Storage.Instance.PlayerAccount.QuickPlayGamesPlayed == 1)
				{
					UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena", "Play 1 more game for rewards", 0,
						new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "PlayOneGameForReward" } });
				}
				else
				{
					UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena", "Try some real races", 0,
						new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "TryRealRaces" } });
				}
			}
			else if (state == OnboardingState.PowerupStep)
			{
				int notificationTime = GetNotificationTime(12 * 60 * 60 * 2);	

				if (Storage.Instance.PlayerAccount.QuickPlayGamesPlayed == 4)
				{
					UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena", "Play 1 more game for a reward", 0,
						new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "PlayOneGameForReward" } });
				}
				else
				{
					UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena", "Show the world who is the best Fun Run player!", 0,
						new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "YouAreTheBest" } });
				}
			}
			else if (state == OnboardingState.ShowStore)
			{
				int notificationTime = GetNotificationTime(12 * 60 * 60 * 2);	

				// The thresholds are checked in order, so a rating of 55 fails the first two and
				// gets the "lvl 4" message.
				if (Storage.Instance.PlayerAccount.Rating < 40)
				{
					UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena",
						"You are making great progress!", 0,
						new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "MakingProgress" } });
				}
				else if (Storage.Instance.PlayerAccount.Rating < 50)
				{
					UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena",
						"Halfway to a new league. Play some more to advance", 0,
						new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "PlayMore" } });
				}
				else if (Storage.Instance.PlayerAccount.Rating < 65)
				{
					UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena",
						"You unlock the Arena on lvl 4.", 0,
						new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "SoonLvl5" } });
				}
				else if (Storage.Instance.PlayerAccount.Rating < 80)
				{
					UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena",
						"One more game and you could league up!", 0,
						new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "OneMoreGame" } });
				}
				else
				{
					UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena",
						"You have a new quest that you can claim!", 0,
						new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "QuestToClaim" } });
				}
			}
			else if (state == OnboardingState.LvlUpAfterExpedition)
			{
				int notificationTime = GetNotificationTime(12 * 60 * 60 * 2);
				// The challenge numbers are checked in order, and the first incomplete one picks
				// the message.
				if (!Storage.Instance.OnboardingState.CompletedOnboardingChallenge(1005))
				{
					UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena", "Try out the new Arena mode!", 0,
						new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "TryArena" } });
				}
				else if (!Storage.Instance.OnboardingState.CompletedOnboardingChallenge(1007))
				{
					UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena", "We belive in you. Go win those races!", 0,
						new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "WinRaces" } });
				}
				else
				{
					UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena", "Get those other players!", 0,
						new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "GetPlayers" } });
				}
			}

			LongLastingNotifications();
		}

		/// <summary>
		/// Schedules one reminder for each day from 2 to 8. Each delay goes through
		/// GetNotificationTime on its own, and each call passes a different number after the text
		/// (10 to 16).
		/// </summary>
		private void LongLastingNotifications()
		{
			// Days 2 to 8 are multiples of one day, and each is checked for night on its own.
			int notificationTimeDay = 12 * 60 * 60 * 2;
			
			Storage storage = Storage.Instance;

			if (storage.FriendsState.AllFriends.Count == 0)
			{
				// Day 2 depends on the friend list: an empty list invites adding friends, any
				// other list suggests a challenge.
				UTNotifications.Manager.Instance.ScheduleNotification(GetNotificationTime(notificationTimeDay * 2), "Fun Run Arena", "You can add friends and race versus them",
					10,
					new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "GetFriends" } });
			}
			else
			{
				UTNotifications.Manager.Instance.ScheduleNotification(GetNotificationTime(notificationTimeDay * 2), "Fun Run Arena", "Challenge your friends to a race"
					, 10,
					new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "ChallengeFriends" } });
			}
			
			UTNotifications.Manager.Instance.ScheduleNotification(GetNotificationTime(notificationTimeDay * 3), "Fun Run Arena", "You can play with up to 3 friends"
				, 11,
				new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "ManyFriends" } });
			
			// Day 4 covers three level ranges: below 4, 4 to 5, and 6 or higher without a clan. A
			// player of level 6 or higher who is in a clan gets no day-4 reminder.
			if (storage.PlayerAccount.GetLevel() < 4)
			{
				UTNotifications.Manager.Instance.ScheduleNotification(GetNotificationTime(notificationTimeDay * 4), "Fun Run Arena", "You unlock the Arena at lvl 4",
					12, new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "UnlockArena" } });
			}
			else if (storage.PlayerAccount.GetLevel() >= 6 
				&& !storage.PlayerAccount.IsInClan())
			{
				UTNotifications.Manager.Instance.ScheduleNotification(GetNotificationTime(notificationTimeDay * 4), "Fun Run Arena", "Have you tried joining a clan?",
					12, new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "JoinClanNow" } });
			}
			else if (storage.PlayerAccount.GetLevel() < 6)
			{
				UTNotifications.Manager.Instance.ScheduleNotification(GetNotificationTime(notificationTimeDay * 4), "Fun Run Arena", "You can join a clan at lvl 6",
					12, new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "JoinClanLater" } });
			}
			
			UTNotifications.Manager.Instance.ScheduleNotification(GetNotificationTime(notificationTimeDay * 5), "Fun Run Arena", "You unlock new powerups as you level up"
				, 13,
				new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "MorePowerups" } });
			
			UTNotifications.Manager.Instance.ScheduleNotification(GetNotificationTime(notificationTimeDay * 6), "Fun Run Arena", "Maps are rotating every 3-4 days"
				, 14,
				new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "MoreMaps" } });

			UTNotifications.Manager.Instance.ScheduleNotification(GetNotificationTime(notificationTimeDay * 7), "Fun Run Arena", "You can win unique prizes in the Arena"
				, 15,
				new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "ArenaPrizes" } });
			
			UTNotifications.Manager.Instance.ScheduleNotification(GetNotificationTime(notificationTimeDay * 8), "Fun Run Arena", "You can see how you rank in the leaderboards"
				, 16,
				new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "Leaderboards" } });
		}

		/// <summary>
		/// Needs arena notifications enabled and level 5 or higher. The delay is the theme timer's
		/// remaining seconds truncated to int, and the message uses the next theme's enum name.
		/// </summary>
		private void NewZoneOpen()
		{
			if (!Storage.Instance.Settings.ArenaNotificationsEnabled)
				return;

			if (Storage.Instance.PlayerAccount.GetLevel() < 5)
				return;
			
			int notificationTime = GetNotificationTime((int)Storage.Instance.ThemeState.nextChangeTimer.GetSecondsRemaining());

			// Theme.None means no upcoming theme, so nothing is scheduled even though the time was
			// already computed.
			if (Storage.Instance.ThemeState.nextTheme != Theme.None)
			{
				string theme = Storage.Instance.ThemeState.nextTheme.ToString();

				UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena", theme + " maps are open"
					, 1, 
					new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "NewMapsOpen" } });
			}
		}

		/// <summary>
		/// ClanSelfXpBoostTimeLeft is passed as seconds; a value under 5 schedules nothing.
		/// </summary>
		private void ClanBoostTimerCheck()
		{
			if (!Storage.Instance.Settings.NotificationsEnabled)
				return;

			if (Storage.Instance.PlayerAccount.ClanSelfXpBoostTimeLeft < 5)
				return;

			int notificationTime = GetNotificationTime(Storage.Instance.PlayerAccount.ClanSelfXpBoostTimeLeft);

			UTNotifications.Manager.Instance.ScheduleNotification(notificationTime, "Fun Run Arena",
				"Your clan boost has ended. Get a new one!", 3, new Dictionary<string, string>
				{
					{ "analyticId", AnalyticsPrefix + "ClanBoostOver" }
				});
		}
		

		private void CheckUnclaimedOnboardingChallenges()
		{
		}

		/// <summary>
		/// While onboarding is active, its own unclaimed state decides. Otherwise any daily
		/// challenge that is completed but not claimed counts. A missing daily challenge map with
		/// no onboarding leaves the flag false.
		/// </summary>
		private void CheckUnclaimedChallenges()
		{
			if (!Storage.Instance.Settings.NotificationsEnabled)
				return;

			bool haveUnclaimedChallenge = false;

			if (Storage.Instance.OnboardingState != null)
			{
				haveUnclaimedChallenge = Storage.Instance.OnboardingState.HaveUnclaimedChallenges();
			}
			else if (Storage.Instance.DailyChallengeState.DailyChallenges != null)
			{
				foreach (int difficulty in Storage.Instance.DailyChallengeState.DailyChallenges.Keys)
				{
					DailyChallengeInfo challenge = Storage.Instance.DailyChallengeState.DailyChallenges[difficulty];
					if (challenge.IsCompleted() && !challenge.IsClaimed())
						haveUnclaimedChallenge = true;
				}
			}

			if (haveUnclaimedChallenge)
			{
				//If we are closing the app with unclaimed challenge - log
				FraAnalytics.ClosedAppWithCompletedChallenge();

				// Four seconds after the pause, with no night adjustment, because this delay is
				// not passed through GetNotificationTime.
				int timeToNotification = 4;
				UTNotifications.Manager.Instance.ScheduleNotification(timeToNotification, "Fun Run Arena", "You have a quest that you can claim!",
					4,
					new Dictionary<string, string> { { "analyticId", AnalyticsPrefix + "QuestToClaim" } });
			}
		}


		/// <summary>
		/// Takes and returns a delay in seconds from now. Only deliveries that land in local night
		/// are shifted.
		/// </summary>
		private int GetNotificationTime(int secondInTheFuture)
		{
			if (IsTimeAtNight(secondInTheFuture))
				return GetNextReasonableTime(secondInTheFuture);

			return secondInTheFuture;
		}

		private bool IsTimeAtNight(int secondInTheFuture)
		{
			DateTime timestamp = DateTime.Now.AddSeconds(secondInTheFuture);

			// Night is local hours 22 through 7, so 21:59 is still daytime and 08:00 is morning.
			if (timestamp.Hour > 21 || timestamp.Hour < 8)
				return true;
			
			return false;
		}

		/// <summary>
		/// Adds whole hours to reach hour 8 but keeps the minutes: a delivery at 23:30 gets 24 − 23
		/// + 8 = 9 hours and lands at 08:30, and one at 03:15 gets 5 hours and lands at 08:15.
		/// </summary>
		private int GetNextReasonableTime(int secondInTheFuture)
		{
			DateTime timestamp = DateTime.Now.AddSeconds(secondInTheFuture);

			int timeToReasonableHour = timestamp.Hour;
			
			if (timestamp.Hour > 21)
				timeToReasonableHour = 24 - timeToReasonableHour + 8;
			else
				timeToReasonableHour = 8 - timeToReasonableHour;

			int notificationTime = secondInTheFuture + timeToReasonableHour * 60 * 60;
			return notificationTime;
		}


		#region Events

		/// <summary>
		/// Handles notifications received without a click. Only payloads whose "custom" JSON has
		/// "m" equal to 18 are acted on: the whole payload is deserialized as
		/// ReceivePartyInviteResponse and added to the friends state. A "custom" value that is not
		/// valid JSON makes JObject.Parse throw out of this handler.
		/// </summary>
		private void OnNotificationsReceived(IList<UTNotifications.ReceivedNotification> receivednotifications)
		{
			if (receivednotifications != null && receivednotifications.Count > 0)
			{
				for (int i = 0; i < receivednotifications.Count; i++)
				{
					UTNotifications.ReceivedNotification notification = receivednotifications[i];
					Loggers.Notification.Debug("Received Notification {0}: {1}", i, notification);

					if (notification.userData != null && notification.userData.ContainsKey("custom"))
					{
						string data = notification.userData["custom"];
						
						JObject jsonData = JObject.Parse(data);
						if (jsonData["m"] != null)
						{
							int messageId = (int) jsonData["m"];

							if (messageId == 18)
							{
								ReceivePartyInviteResponse receivePartyInviteResponse = JsonConvert.DeserializeObject<ReceivePartyInviteResponse>(data);
								Storage.Instance.FriendsState.AddPartyInvite(receivePartyInviteResponse);

								Loggers.Notification.Debug("Added party invite from non-clicked push notification: {0}", receivePartyInviteResponse);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reports "analyticId" when present, which covers the local reminders scheduled above. A
		/// "custom" payload with "m" 2 reports "FriendRelated". With "m" 18 it reports
		/// "PartyInvite", stores the invite, and records it as ClickedNotification. A single
		/// notification can therefore send two analytics events.
		/// </summary>
		private void OnNotificationClicked(UTNotifications.ReceivedNotification notification)
		{
			Loggers.Notification.Debug("User Clicked Notification: {0}", notification);

			if (notification.userData != null)
			{
				if (notification.userData.ContainsKey("analyticId"))
				{
					FraAnalytics.OpenAppBcNotfication(notification.userData["analyticId"]);
				}

				if (notification.userData.ContainsKey("custom"))
				{
					string data = notification.userData["custom"];
					
					JObject jsonData = JObject.Parse(data);
					if (jsonData["m"] != null)
					{
						int messageId = (int) jsonData["m"];

						if (messageId == 2)
						{
							FraAnalytics.OpenAppBcNotfication("FriendRelated");
						}
						else if (messageId == 18)
						{
							FraAnalytics.OpenAppBcNotfication("PartyInvite");

							ReceivePartyInviteResponse receivePartyInviteResponse = JsonConvert.DeserializeObject<ReceivePartyInviteResponse>(data);
							Storage.Instance.FriendsState.AddPartyInvite(receivePartyInviteResponse);
							Storage.Instance.ClickedNotification = receivePartyInviteResponse;
						}
					}
				}
			}
		}

		/// <summary>
		/// Stores the push registration token on the player account each time the manager reports
		/// one, replacing the previous value.
		/// </summary>
		private void OnSendRegistrationId(string providername, string registrationid)
		{
			Loggers.Notification.Debug("RegistrationId received: {0}, {1}", providername, registrationid);
			Storage.Instance.PlayerAccount.PushToken = registrationid;
		}

		#endregion
	}
}
