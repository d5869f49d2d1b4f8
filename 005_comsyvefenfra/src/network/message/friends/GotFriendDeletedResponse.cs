/*
 * Removes a deleted friend locally: the player id from key "p" goes to RemoveFriendFromAllLists
 * and then to RemoveAllGameInvitesFrom.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.friends
{
	class GotFriendDeletedResponse : Response
	{
		[JsonProperty("p")]
		public string FriendIdToDelete;

		public GotFriendDeletedResponse() : base()
		{
			
		}
		
		public override void Execute()
		{
			Storage.Instance.FriendsState.RemoveFriendFromAllLists(FriendIdToDelete);
			Storage.Instance.FriendsState.RemoveAllGameInvitesFrom(FriendIdToDelete);
		}
	}
}
