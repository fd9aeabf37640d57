using System;
using DorlaVia.I2Utils;

namespace Assets.Scripts.Localization
{
    /// <summary>
    /// Terms of the hint bubbles that the match tutorial puts over the player's and the opponent's
    /// team.
    /// </summary>
    [Serializable]
    public class TutorialLocalization
    {
        public I2TermSelector Player;
        public I2TermSelector Opponent;
    }
}
