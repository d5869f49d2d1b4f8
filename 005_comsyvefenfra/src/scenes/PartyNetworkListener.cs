/*
 * Base class for components that receive party-server events. Each instance joins a shared static
 * list in Start and leaves it in OnDestroy. The virtual callbacks do nothing unless a subclass
 * overrides them.
 */
using System.Collections.Generic;
using com.syvefen.fra.network.partyserver;
using UnityEngine;

namespace com.syvefen.fra.scenes
{
	public class PartyNetworkListener : MonoBehaviour 
	{
		private static readonly List<PartyNetworkListener> _scenes = new List<PartyNetworkListener>();
		public static List<PartyNetworkListener> Scenes
		{
			get { return _scenes; }
		}

		/// <summary>
		/// Overrides of Start or OnDestroy must call the base method, or the instance is never
		/// listed or stays listed after it is destroyed.
		/// </summary>
		protected virtual void Start()
		{
			_scenes.Add(this);
		}

		protected virtual void Awake() {
		}

		protected virtual void OnDestroy()
		{
			_scenes.Remove(this);
		}
    
		public virtual void PartyServerCallback(PartyServerMessage message)
		{
		}
    
		public virtual void OnDisconnected()
		{
		}
	}
}
