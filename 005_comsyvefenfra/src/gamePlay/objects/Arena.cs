/*
 * Holds a static reference to the active arena, set when it wakes and cleared when it is
 * destroyed.
 */
using UnityEngine;
using com.syvefen.fra.model;
using com.syvefen.core.log;

using com.syvefen.fra.powerups;

namespace com.syvefen.fra.gamePlay.objects {
	public class Arena : MonoBehaviour

	{
		public static Arena Instance = null;
		
		public Arena ()
		{
		}

		public void Awake() {
			
			// An arena that wakes later replaces the previous reference.
			Instance = this;
			
		}
		public void OnDestroy() {
			
			Instance = null;
			
		}
		
		public void Start () 
		{
			
		}
		
		public void Update () 
		{
			
		}

	}
}
