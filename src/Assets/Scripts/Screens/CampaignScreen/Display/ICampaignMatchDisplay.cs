namespace Assets.Scripts.Screens.CampaignScreen.Display
{
    /// <summary>
    /// How a match of a season page is shown, and its tap.
    /// </summary>
    public interface ICampaignMatchDisplay
    {
        System.Action OnClickEvent { get; set; }
        void SetStars(int stars);
        void SetButtonEnabled(bool state);
        void SetLockedState(bool locked);
        void SetLatestState(bool latest);
        void SetLevelNumber(int levelNumber);
    }
}
