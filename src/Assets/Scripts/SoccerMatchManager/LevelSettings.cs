using Assets.Scripts.Screens.LevelScreen;

namespace Assets.Scripts.SoccerMatchManager
{
    /// <summary>
    /// What a match is played with: both teams, who controls each side, and whether it is the
    /// tutorial or a tournament match. The level screen hands it to MatchManager.ApplySettings.
    /// </summary>
    public class LevelSettings
    {
        public LevelCardSetup[] PlayerTeam;
        public LevelCardSetup[] OpponentTeam;

        public PlayerControlType PlayerControlType;
        public PlayerControlType OpponentControlType;

        public bool IsTutorial;
        public bool IsTournament;
    }
}
