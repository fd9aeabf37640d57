namespace Assets.Scripts.Core.View.Screen
{
    /// <summary>
    /// The screens as a value; ScreenUtils turns each into its ScreenIDs name and back.
    /// </summary>
    public enum ScreenID
    {
        Undefined,
        Menu,
        Level,
        Main,
        Album,
        Stadium,
        Rewards,
        Championship,
        Campaign,
        CampaignDisable,
        Friends
    }
}
