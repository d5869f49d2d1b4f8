/*
 * Adds nothing to the base powerup module; each lifecycle override only calls the base.
 */
using UnityEngine;

namespace com.syvefen.fra.powerups
{
	public class PowerupModuleProjectiles:PowerupModule
	{
		protected override void Awake()
		{
			base.Awake();
		}
		
		protected override void Start()
		{
			base.Start();
		}	
		
		protected override void Update()
		{
			base.Update();
		}
	}
}
