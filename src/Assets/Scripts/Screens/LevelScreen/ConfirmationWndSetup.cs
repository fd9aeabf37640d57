using System;

namespace Assets.Scripts.Screens.LevelScreen
{
    /// <summary>
    /// Inspector setup of a confirmation window shown by the level screen, such as the one at the
    /// end of the tutorial match.
    /// </summary>
    [Serializable]
    public class ConfirmationWndSetup
    {
    }
}
