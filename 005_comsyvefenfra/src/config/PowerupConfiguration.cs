/*
 * Powerup definitions keyed by id, each with tuning groups for force, player, kill and physics
 * effects and its own shop product. InitStore stamps each product with the powerup's id, title,
 * text and POWERUP type, collects the products in Store and hands them to the store configuration.
 * ContainsPrestigePowerUp searches the same products.
 */
using System.Collections.Generic;

namespace com.syvefen.fra.config
{
	public class PowerupsData
	{
		public string title = "NO TITLE SET";
		public string text = "NO TEXT SET";
		public string[] generateDailyChallenges;
		public ShopProduct store;
		public float lifetime = 1.0f;
		public PowerupsForceData force;
		public PowerupsPlayerData player;
		public PowerupsKillData kill;
		public PowerupsPhysicsData physics;
	}
	
	public class PowerupsForceData
	{
		public float Force;
	}
	
	public class PowerupsPlayerData
	{
		public float GravityModifier;
		public float Teleport;
		public float Stealth;
		public float Catch;
		/// <summary>
		/// These multipliers default to 1.0 when the JSON omits them, while the other fields
		/// default to 0.
		/// </summary>
		public float MaxSpeedMultiplier = 1.0f;
		public float AccelerationMultiplier = 1.0f;
		public float JumpForceMultiplier = 1.0f;
		public float Size = 1.0f;
	}
	
	public class PowerupsKillData
	{
		public float KillRadius;
		public float Distance;
		public float RespawnTime;
	}
	
	public class PowerupsPhysicsData
	{
		public float InstantForceX;
		public float InstantForceY;
		public float MaxSpeed;
		public float Acceleration;
		public float Torque;
		public float Sticky;
	}
	
	public class PowerupConfiguration : ConfigFile
	{
		public Dictionary<int, PowerupsData> powerups;
		public Dictionary<int, ShopProduct> Store = new Dictionary<int, ShopProduct>();
		
		public static string Path = "powerupConfig";
		
		public override bool IsValid()
		{
			if( powerups == null )
			{
				return false;
			}
			
			return base.IsValid();
		}

		public void InitStore( StoreConfiguration storeConfig )
		{
			foreach( var key in this.powerups.Keys )
			{
				PowerupsData powerUpData;
				// TryGetValue always succeeds here, because key comes from the same dictionary's
				// keys.
				if( powerups.TryGetValue( key, out powerUpData ) )
				{
					powerUpData.store.SetName( powerUpData.title );
					powerUpData.store.ItemId = key;
					powerUpData.store.SetText( powerUpData.text );
					powerUpData.store.SetType(ShopProduct.EProductType.POWERUP);
					
					if (powerUpData.store.IsHidden())
					{
						powerUpData.store.Hide(true);
					}
					
					// Add throws if key is already in Store, so a second InitStore call on the
					// same instance fails.
					Store.Add( key, powerUpData.store );
				}
			}
			
			// The products join the store's All map, so lookups by id there also find powerups.
			storeConfig.AddPowerupProducts(Store);
		}

        public bool ContainsPrestigePowerUp(int newPrestige)
        {
            foreach( var key in this.powerups.Keys )
            {
                PowerupsData powerUpData;
                if(powerups.TryGetValue(key, out powerUpData))
                {
                    if(powerUpData.store != null)
                    {
                        bool isShown = !powerUpData.store.IsHidden();
                        bool isRequiredBuild = powerUpData.store.GetVersion() <= utils.ApplicationConfig.Instance.GetMinBuild();;
                        
                        // Only shown products whose version is at most the current minimum build
                        // match. For example, with a minimum build of 40, a prestige-3 powerup of
                        // version 41 is ignored.
                        if(powerUpData.store.GetPrestige() == newPrestige && isShown && isRequiredBuild)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
	}
}
