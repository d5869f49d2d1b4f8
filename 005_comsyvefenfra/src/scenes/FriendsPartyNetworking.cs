/*
 * Forwards party server messages to the Friends component on the same object, asking it to refresh
 * only when a message carries a party state.
 */
using com.syvefen.fra.network.partyserver;
using PartyServerMessage = com.syvefen.fra.network.partyserver.PartyServerMessage;

namespace com.syvefen.fra.scenes {
	public class FriendsPartyNetworking : PartyNetworkListener {
		private Friends _friendsScene;

		public FriendsPartyNetworking() {
		}

		protected override void Awake()
		{
			base.Awake();
			_friendsScene = GetComponent<Friends>();
		}

		public override void PartyServerCallback(PartyServerMessage message)
		{
			if (message.partyState != null) {
				_friendsScene.OnPartyChanged();
			}
		}
	}
}
