using Assets.Scripts.Screens.TournamentScreen;
using UnityEngine.Events;
using UnityEngine.UI;
using static Example.Inspector;

namespace Example
{
    /// <summary>The tournament screen: its Play button is wired in the inspector to the screen's OnStartMatchClicked.</summary>
    public static partial class Scenes
    {
        private static void BuildTournamentScreen()
        {
            var screen = Make<TournamentScreenController>("ScreenController");
            Make<Button>("ButtonPlayTournament", b => b.onClick.AddPersistentListener((UnityAction)screen.OnStartMatchClicked), screen.transform);
        }
    }
}
