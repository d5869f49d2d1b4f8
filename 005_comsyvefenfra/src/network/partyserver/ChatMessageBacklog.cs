/*
 * Pairs a chat message with a DateTime timestamp and holds data only.
 */
using System;

namespace com.syvefen.fra.network.partyserver
{
	public class ChatMessageBacklog
	{
		public ChatMessage Message;
		public DateTime Timestamp;
	}
}
