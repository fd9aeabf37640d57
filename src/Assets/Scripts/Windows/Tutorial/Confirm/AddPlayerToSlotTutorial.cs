namespace Assets.Scripts.Windows.Tutorial.Confirm
{
    /// <summary>
    /// The album tutorial that puts a player into a team slot. Its steps reach the screen as the
    /// game event AddPlayerSlotTutID with the step number (1: select the card, 2: place it).
    /// </summary>
    public class AddPlayerToSlotTutorial
    {
        public static string AddPlayerSlotTutID = "AddPlayerSlotTut";
    }
}
