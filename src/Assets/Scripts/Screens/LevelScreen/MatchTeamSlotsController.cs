using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    /// <summary>
    /// The team slots shown with the result of a match.
    /// </summary>
    public class MatchTeamSlotsController : MonoBehaviour
    {
    }
}
