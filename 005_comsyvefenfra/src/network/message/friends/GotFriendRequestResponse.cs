/*
 * Handles an incoming friend request: it is added to the authentication request list and to
 * AllFriends, and a notification is raised only for a request not seen before.
 */
using System.Collections.Generic;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.ui;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.friends
{
	class GotFriendRequestResponse : Response
	{
		[JsonProperty("f")]
		public Friend FriendRequest;

		public GotFriendRequestResponse() : base()
		{
			
		}

		public override void Execute()
		{
			// The duplicate check must run before the add below, because after the add the id
			// would be found and no dropdown would show.
			bool _friendRequestAlreadyExists = false;

			List<Friend> _freindRequestsList = Storage.Instance.FriendsState.FriendRequestsFromAuthentication;
			if(_freindRequestsList != null)
			{
				for(int _i = 0; _i < _freindRequestsList.Count; _i++)
				{
					if(_freindRequestsList[_i].PlayerId == FriendRequest.PlayerId)
					{
						_friendRequestAlreadyExists = true;
						break;
					}
				}
			}

			Storage.Instance.FriendsState.AddToFriendListIfNotAlreadyAdded(_freindRequestsList, FriendRequest);

			Storage.Instance.FriendsState.AddToFriendListIfNotAlreadyAdded(Storage.Instance.FriendsState.AllFriends, FriendRequest);
			
			// A new request creates a dropdown and increments the static FriendNotifications
			// counter; a repeated request changes neither.
			if(!_friendRequestAlreadyExists)
			{
				NotificationDropdown.CreateFriendRequestDropdown(FriendRequest);	

				FriendsState.FriendNotifications++;
			}
		}
	}
}
