// Stand-in for UTNotifications (namespace UTNotifications): the Manager keeps the scheduled local notifications in
// a list (one per id; scheduling an id again replaces it) and cancels them. There is no push service, so no
// registration id is ever sent and no notification is received or clicked.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications {
	/// <summary>A notification as the app receives it; none is ever received here.</summary>
	public class ReceivedNotification {
		public IDictionary<string, string> userData { get; private set; }
	}

	public class ScheduledNotification {
		public int Id;
		public string Title;
		public string Text;
		public DateTime TriggerAt;
		public IDictionary<string, string> UserData;
	}

	public class Manager {
		private static Manager _instance;
		public static Manager Instance {
			get {
				if (_instance == null) _instance = new Manager();
				return _instance;
			}
		}

#pragma warning disable CS0067 // never raised: there is no push service here
		public event Action<string, string> OnSendRegistrationId;
		public event Action<IList<ReceivedNotification>> OnNotificationsReceived;
		public event Action<ReceivedNotification> OnNotificationClicked;
#pragma warning restore CS0067

		public readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();
		public bool Initialized { get; private set; }
		public bool WillHandleReceivedNotifications { get; private set; }

		public void Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId) {
			Initialized = true;
			WillHandleReceivedNotifications = willHandleReceivedNotifications;
		}

		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData) {
			Scheduled.RemoveAll(n => n.Id == id);
			Scheduled.Add(new ScheduledNotification {
				Id = id, Title = title, Text = text, TriggerAt = DateTime.UtcNow.AddSeconds(triggerInSeconds),
				UserData = userData == null ? null : new Dictionary<string, string>(userData)
			});
			Debug.Log("Local notification " + id + " in " + triggerInSeconds + " s: " + title + ": " + text);
		}

		public void CancelAllNotifications() {
			Scheduled.Clear();
		}
	}
}
