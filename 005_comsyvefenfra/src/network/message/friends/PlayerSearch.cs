/*
 * Friend-related messages: each request puts its fields under one-letter JSON keys and passes a
 * FraRequestTypes.Normal entry to the base constructor, and each response applies server data in
 * Execute.
 */
using System.Collections.Generic;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.friends
{
	public class PlayerSearchRequest : Request
	{
		[JsonProperty("n")]
		public string Username;

		/// <summary>
		/// Nullable so that the one-argument constructor can leave it null when no code is given;
		/// the two-argument constructor always sets it.
		/// </summary>
		[JsonProperty("t")]
		public int? UsernameCode;

		public PlayerSearchRequest(string username, int usernameCode) : base(entrypoint.FraRequestTypes.Normal.PlayerSearch)
		{
			Username = username;
			UsernameCode = usernameCode;
		}

		public PlayerSearchRequest(string username) : base(entrypoint.FraRequestTypes.Normal.PlayerSearch)
		{
			Username = username;
		}
	}

	public class PlayerSearchResponse : Response
	{
		[JsonProperty("f")]
		public List<Friend> Matches;

		public PlayerSearchResponse() : base()
		{

		}

		/// <summary>
		/// Execute changes no state, and Matches is only kept on the response object.
		/// </summary>
		public override void Execute()
		{
		}
	}

	public class RemoveFriendRequest : Request
	{
		[JsonProperty("p")]
		public string PlayerId;

		public RemoveFriendRequest(string playerId) : base(entrypoint.FraRequestTypes.Normal.RemoveFriend)
		{
			PlayerId = playerId;
		}
	}

	public class RemoveFriendInviteRequest : Request
	{
		[JsonProperty("p")]
		public string PlayerId;

		/// <summary>
		/// Sends the RemoveFriendRequest type, while the RemoveFriendRequest class above sends
		/// RemoveFriend; both put the player id under "p".
		/// </summary>
		public RemoveFriendInviteRequest(string playerId) : base(entrypoint.FraRequestTypes.Normal.RemoveFriendRequest)
		{
			PlayerId = playerId;
		}
	}



	public class SetPlayerStateRequest : Request
	{
		[JsonProperty("s")]
		public PlayerState NewState;

		public SetPlayerStateRequest(PlayerState state) : base(entrypoint.FraRequestTypes.Normal.SetPlayerState)
		{
			NewState = state;
		}
	}

	public class SetPlayerStateResponse : Response
	{
		[JsonProperty("f")]
		public FriendStateChange FriendStateChange;

		public SetPlayerStateResponse() : base()
		{

		}

		public override void Execute()
		{
			// A null change is ignored; otherwise it is queued in FriendStateChanges, and
			// ApplyFriendStateChanges is called right after.
			if(FriendStateChange != null)
			{
				Storage.Instance.FriendsState.FriendStateChanges.Add(FriendStateChange);
				Storage.Instance.FriendsState.ApplyFriendStateChanges();
			}
		}
	}
}
