/*
 * Holds the process-wide game state in one lazily created Storage object. Its constructor builds a
 * fresh instance of each sub-state, including a new Settings that reloads preferences from
 * PlayerPrefs. ClearStorage swaps in a new instance, so any code that kept references to the old
 * one keeps the old sub-states. The file also defines StoreState, which filters incoming sales
 * against the store config, ThemeState with its change timer, and two empty classes.
 */
using System.Collections.Generic;
using com.syvefen.fra.network.message;
using com.syvefen.fra.utils;
using com.syvefen.fra.map;
using UnityEngine;

namespace com.syvefen.fra.model
{
	public class Storage
	{
		private Storage()
		{
			Settings = new Settings();
			PlayerAccount = new PlayerAccount();
			FriendsState = new FriendsState();
			GameStateData = new GameStateData();
			ArenaState = new ArenaStateData();
			DailyChallengeState = new DailyChallengeState();
			StoreState = new StoreState();
			ThemeState = new ThemeState(Theme.None, Theme.None, Theme.None, 0);
			InAppPurchaseRecovery = new InAppPurchaseRecovery();
			AchievementState = new AchievementState();
			LeagueResetTimer = new TimeContainer(0);
		}

		private static Storage _instance;
		public static Storage Instance 
		{
			get 
			{
				// Created on first access; later reads return the same object until ClearStorage
				// replaces it.
				if (_instance == null) 
				{
					_instance = new Storage();
				}
				return _instance;
			}
		}

		
		public static void ClearStorage() {
			_instance = new Storage();
		}

		public void CreateOnboardingState(int currentState, List<int> alreadyClaimedChallenges) {
			// OnboardingState stays null after construction and after ClearStorage until this
			// method or its setter assigns it.
			OnboardingState = new OnboardingState(currentState, alreadyClaimedChallenges);
		}

		public PlayerAccount PlayerAccount { get; private set; }
		public FriendsState FriendsState { get; private set; }
		public Settings Settings { get; private set; }
		public GameStateData GameStateData { get; private set; }
		public ArenaStateData ArenaState { get; private set; }
		public DailyChallengeState DailyChallengeState { get; private set; }
		public StoreState StoreState { get; set; }
		public ThemeState ThemeState { get; set; }
		public OnboardingState OnboardingState { get; set;}

		public ReceivePartyInviteResponse ClickedNotification { get; set; }

		public InAppPurchaseRecovery InAppPurchaseRecovery { get; set; }
		public AchievementState AchievementState { get; private set; }
		public TimeContainer LeagueResetTimer { get; private set; }
	}

	public class StoreState
	{
		private List<SaleModel> _activeSales;
		/// <summary>
		/// Starts as the time this StoreState was created and is restamped each time ActiveSales is
		/// assigned.
		/// </summary>
		private System.DateTime _salesReceivedTime = System.DateTime.UtcNow; 
		public StoreState()
		{

	    }

		public System.DateTime SalesReceivedTime {
			get {
				return _salesReceivedTime;
			}
		}

		public List<SaleModel> ActiveSales
		{
			get
			{
				if(_activeSales == null)
				{
					_activeSales = new List<SaleModel>();
				}
				return _activeSales;
			}
			set
			{
				// With corrupt config the assignment is dropped, keeping the previous list and
				// timestamp.
				if (config.Config.CorruptConfigFiles)
					return;

				scenes.Shop.ResetActiveSales();

				_activeSales = new List<SaleModel>();
				_salesReceivedTime = System.DateTime.UtcNow; 

				// A sale is kept only if its item resolves to a shop product whose version is at
				// most the minimum build; unknown items are dropped. The assigned value must be
				// non-null, since it is enumerated.
				foreach (SaleModel sale in value)
				{
					config.ShopProduct shopProduct = config.Config.Instance.StoreConfig.GetProduct(sale.ItemId);
					if (shopProduct != null && shopProduct.GetVersion() <= ApplicationConfig.Instance.GetMinBuild())
						_activeSales.Add(sale);
				}
			}
		}
	}

	public class ThemeState {
		public Theme primaryTheme;
		public Theme secondaryTheme;
		public Theme nextTheme;
		public TimeContainer nextChangeTimer;

		public ThemeState(Theme primaryTheme, Theme secondaryTheme, Theme nextTheme, long secondsUntilNextChange) {
			this.primaryTheme = primaryTheme;
			this.secondaryTheme = secondaryTheme;
			this.nextTheme = nextTheme;
			this.nextChangeTimer = new TimeContainer(secondsUntilNextChange);
		}
	}

	public class Timers
	{
		public Timers()
		{

		}
	}

	public class Version
	{
		public Version()
		{

		}
	}
}
