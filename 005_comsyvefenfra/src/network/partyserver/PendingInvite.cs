/*
 * Holds an invited player's id and a TimedOutAt DateTime, with no behavior.
 */
using System;

namespace com.syvefen.fra.network.partyserver
{
	public class PendingInvite
	{
		public string SentToPlayerId;
		public DateTime TimedOutAt;
	}
}
