/*
 * Converts between the ScreenID enum and the ScreenIDs name strings, in both directions.
 */
namespace Assets.Scripts.Core.View.Screen
{
    public static class ScreenUtils
    {
        /// <summary>
        /// The screen's name in ScreenIDs; Undefined has none (null).
        /// </summary>
        public static string ToStringID(this ScreenID screenID)
        {
            switch (screenID)
            {
                case ScreenID.Menu: return ScreenIDs.MENU_SCREEN;
                case ScreenID.Level: return ScreenIDs.LEVEL_SCREEN;
                case ScreenID.Main: return ScreenIDs.MAIN_SCREEN;
                case ScreenID.Album: return ScreenIDs.ALBUM_SCREEN;
                case ScreenID.Stadium: return ScreenIDs.STADIUM_SCREEN;
                case ScreenID.Rewards: return ScreenIDs.REWARDS_SCREEN;
                case ScreenID.Championship: return ScreenIDs.CHAMPIONSHIP_SCREEN;
                case ScreenID.Campaign: return ScreenIDs.CAMPAIGN_SCREEN;
                case ScreenID.CampaignDisable: return ScreenIDs.CAMPAIGN_DISABLE_SCREEN;
                case ScreenID.Friends: return ScreenIDs.FRIENDS_SCREEN;
                // Undefined and any value without a case land here.
                default: return null;
            }
        }

        /// <summary>
        /// The screen of that ScreenIDs name, or Undefined.
        /// </summary>
        public static ScreenID ScreenIDToEnum(string screenName)
        {
            // This walks the enum values from Menu to Friends in order, so it depends on those two
            // being the first and last named screens. Undefined is never tried, and a name shared
            // by two screens gives the first one.
            for (var id = ScreenID.Menu; id <= ScreenID.Friends; id++)
            {
                if (id.ToStringID() == screenName)
                {
                    return id;
                }
            }
            // A name not found, such as a misspelt one, gives Undefined.
            return ScreenID.Undefined;
        }
    }
}
