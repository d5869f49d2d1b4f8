/*
 * Two adapters pass game-server and party-server callbacks on to the FindingBase component on
 * their own GameObject. Each looks that component up once in Awake, so the scene component must
 * sit on the same object.
 */
using com.syvefen.fra.network.gameserver;
using com.syvefen.fra.network.message;

namespace com.syvefen.fra.scenes
{
	public class FindingGameNetworkListener : GameNetworkListener
	{
		private FindingBase sceneObject;

		public FindingGameNetworkListener() { }

		override protected void Awake()
		{
			base.Awake();
			sceneObject = gameObject.GetComponent<FindingBase>();
		}

		public override void GameServerCallback(GameServerMessage message)
		{
			sceneObject.HandleGameServerMessage(message);
		}
	}

	/// <summary>
	/// Does the same job as the class above, but for the party server.
	/// </summary>
	public class FindingGamePartyNetworkListener : PartyNetworkListener
	{
		private FindingBase _sceneObject;

		public FindingGamePartyNetworkListener() { }

		protected override void Awake()
		{
			base.Awake();
			_sceneObject = gameObject.GetComponent<FindingBase>();
		}

		public override void PartyServerCallback(com.syvefen.fra.network.partyserver.PartyServerMessage message)
		{
			_sceneObject.HandlePartyServerMessage(message);
		}
	}
}
