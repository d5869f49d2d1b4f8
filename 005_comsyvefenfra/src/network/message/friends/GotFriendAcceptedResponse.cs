/*
 * Handles a server notice that a friend request was accepted by adding the new Friend to
 * FriendsState lists and then checking clan membership.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.friends
{
	class GotFriendAcceptedResponse : Response
	{
		[JsonProperty("f")]
		public Friend NewFriend;

		public GotFriendAcceptedResponse() : base()
		{
			
		}
		
		public override void Execute()
		{
			// Each list, including the one GetFriendsByState returns for PlayerState.Online, goes
			// through AddToFriendListIfNotAlreadyAdded.
			Storage.Instance.FriendsState.AddToFriendListIfNotAlreadyAdded(Storage.Instance.FriendsState.FriendsFromAuthentication, NewFriend);

			Storage.Instance.FriendsState.AddToFriendListIfNotAlreadyAdded(Storage.Instance.FriendsState.AllFriends, NewFriend);

			Storage.Instance.FriendsState.AddToFriendListIfNotAlreadyAdded(Storage.Instance.FriendsState.GetFriendsByState(PlayerState.Online), NewFriend);

			// CreateClanMembersNotFriendsList runs only when GetClanFriend finds the new friend's
			// PlayerId.
			if(Storage.Instance.PlayerAccount.GetClanFriend(NewFriend.PlayerId)!=null)
			{
				Storage.Instance.PlayerAccount.CreateClanMembersNotFriendsList();
			}
		}
	}
}
