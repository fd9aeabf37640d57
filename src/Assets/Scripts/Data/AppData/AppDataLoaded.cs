/*
 * Holds game tuning values with defaults, such as ad skips, switches, food ads, energy, match
 * regeneration, streak limits and a free offer of 24 coins, plus boss and potion definitions. It
 * also tracks whether a free chest is ready and exposes a signal listeners subscribe to for that
 * moment.
 */
namespace Assets.Scripts.Data.AppData
{
	using Core.Dough;
	using ObjectModel;
	using strange.extensions.signal.impl;
	using Timers;
	using UnityEngine;
	using Utils.Analytics;
	using Windows;

	public class AppDataLoaded
	{
		public int MaxSkippedAds = 5;
		public int AddSkipAdOnWatch = 2;
		internal int BaseSwitchesCount = 3;
		internal int BuyNumSwitch = 5;
		internal int VideoBuyNumSwitch = 3;
		internal int MaxUsedVideoSwitch = 2;
		// food
		internal int MaxNumOfFoodAds = 2;
		internal int NumOfFoodPerVideoAd = 5;
		internal int MaxEnergyPoints = 50;
		// matches
		public int MatchRegenUpTo = 20;
		public int MatchEnergyPriceCmp = 5;
		// IAP
		public int NumMatchesBeforeShowDouble = 30;
		public CurrencyAmount FreeOffer = new CurrencyAmount(CurrencyID.Coins, 24);
		
		internal BossDefinition[] BossesForLeagues;
		internal PotionDefinition[] Potions;
		internal string Ver;
		internal int CrownsSpaceAfterLeagues = 1000;
		internal int MaxWinningStreak = 5;
		internal int MaxLosingStreak = 3;
		internal int RewardUpdate = 101;
		
		private bool _freeChestReady;
		private Signal _signalOnFreeChestReady = new Signal();
		
		public Signal SignalOnFreeChestReady
		{
			get { return _signalOnFreeChestReady; }
		}
		
		public bool FreeChestReady
		{
			get
			{
				return _freeChestReady;
			}
			set
			{
				// The signal fires only on a false-to-true change, once the field is stored, so
				// listeners reading FreeChestReady get true.
				if (value && value != _freeChestReady)
				{
					_freeChestReady = value;
					SignalOnFreeChestReady.Dispatch();
				}

				// Runs on every set: storing false clears the flag without a signal, so a later
				// true dispatches again.
				_freeChestReady = value;
			}
		}
	}
}
