namespace Assets.Scripts.Windows.Tutorial
{
    /// <summary>
    /// The tutorial that upgrades a player. Its step reaches the album screen and the upgrade
    /// window as the game event UpgradePlayerTutID with the step number 1.
    /// </summary>
    public class UpgradePlayerTutorial
    {
        public static string UpgradePlayerTutID = "UpgradePlayerTut";
    }
}
