/*
 * Keeps a static list of live listeners, added in Start and removed in OnDestroy, and exposes it
 * through Scenes; subclasses override the empty game server message and disconnect hooks.
 */
using System.Collections.Generic;
using com.syvefen.fra.network.gameserver;
using UnityEngine;

namespace com.syvefen.fra.scenes
{
	public class GameNetworkListener : MonoBehaviour
	{
		private static readonly List<GameNetworkListener> _scenes = new List<GameNetworkListener>();

		public static List<GameNetworkListener> Scenes
		{
			get { return _scenes; }
		}

		protected virtual void Start()
		{
			_scenes.Add(this);
		}

		protected virtual void Awake()
		{
		}

		protected virtual void OnDestroy()
		{
			_scenes.Remove(this);
		}

		public virtual void GameServerCallback(GameServerMessage message)
		{
		}

		public virtual void OnDisconnected()
		{
		}
	}
}
