/*
 * Scene component for the in-game screen. Its lifecycle methods only defer to the base scene, and
 * its per-frame update and network response callbacks do nothing.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.model;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.challenge;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
	public class InGame : BaseScene
	{
		protected override void Awake()
		{
			base.Awake();
		}

		protected override void Start()
		{
			base.Start();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void Update()
		{
		}

		public override void SuccessCallback(Response response)
		{
		if (response is GetDailyChallengesResponse) {
			}
		}

		public override void ErrorCallback(Response response)
		{
		}
	}
}
