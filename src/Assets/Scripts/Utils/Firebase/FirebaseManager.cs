/*
 * Gives every analytics event a named static method that forwards its arguments to LogEvent, which
 * formats them into one Debug.Log line. The enums name the contexts callers pass. Because the
 * arguments are boxed into an object array, enum values print as their member names. Nothing is
 * stored between calls.
 */
using Assets.Scripts.Core.Dough;
using UnityEngine;

namespace Assets.Scripts.Utils.Firebase
{
    /// <summary>
    /// The game's analytics events. Each event is written to the log.
    /// </summary>
    public static class FirebaseManager
    {
        public enum PuppetScreenClass
        {
            Menu,
            Gameplay
        }

        public enum TutorialPart
        {
            _2_3_match2Continue,
            _5_3_match3Continue,
            TutCrashedChest
        }

        public enum CurrencySpendContext
        {
            SwapOffer,
            PlayerUpgrade,
            ShopVC
        }

        public enum VideoAdWatchContext
        {
            SwapOffer,
            PiggyFeed
        }

        /// <summary>
        /// screenClass defaults to Menu, so a caller passes it only for Gameplay screens.
        /// </summary>
        public static void LogNewScreen(string screenName, PuppetScreenClass screenClass = PuppetScreenClass.Menu)
        {
            LogEvent("screen_view", screenName, screenClass);
        }

        public static void LogTutorialProgress(TutorialPart part)
        {
            LogEvent("tutorial_progress", part);
        }

        public static void LogMatchesPlayed(int matchesPlayed, bool won, int value)
        {
            LogEvent("matches_played", matchesPlayed, won, value);
        }

        public static void LogPlayerUsedCards(string cardID)
        {
            LogEvent("player_used_card", cardID);
        }

        public static void LogCardUpgrade(string cardID, int level)
        {
            LogEvent("card_upgrade", cardID, level);
        }

        public static void LogOpenedChests(string chestID)
        {
            LogEvent("opened_chest", chestID);
        }

        public static void LogPlayerLevelUp(string level)
        {
            LogEvent("level_up", level);
        }

        /// <summary>
        /// The context and currency print as enum member names, followed by the item name and the
        /// amount, in that order.
        /// </summary>
        public static void LogVirtualCurrencySpend(CurrencySpendContext context, string itemName, CurrencyID currency, long value)
        {
            LogEvent("spend_virtual_currency", context, itemName, currency, value);
        }

        public static void LogRevengeClick(long coins)
        {
            LogEvent("revenge_click", coins);
        }

        public static void LogVideoAdWatch(VideoAdWatchContext context)
        {
            LogEvent("video_ad_watch", context);
        }

        /// <summary>
        /// hoursSinceCreation prints with float's default ToString formatting.
        /// </summary>
        public static void LogPiggyBankFilled(string tierID, float hoursSinceCreation)
        {
            LogEvent("piggy_bank_filled", tierID, hoursSinceCreation);
        }

        public static void LogPiggyBankOpen(int balance, bool free, string tierID)
        {
            LogEvent("piggy_bank_open", balance, free, tierID);
        }

        public static void LogServerSpecialOfferBought(string offerID)
        {
            LogEvent("server_special_offer_bought", offerID);
        }

        private static void LogEvent(string name, params object[] parameters)
        {
            // string.Join calls ToString on each argument and separates them with a comma and a
            // space. Example: LogCardUpgrade("c1", 3) logs "Firebase: card_upgrade c1, 3", and a
            // bool prints as True or False.
            Debug.Log("Firebase: " + name + " " + string.Join(", ", parameters));
        }
    }
}
