using UnityEngine;

namespace Assets.Scripts.Graphic.Rewards
{
    /// <summary>
    /// The after-match bonus panel of the after-level window.
    /// </summary>
    public class AfterLevelBonusDisplay : MonoBehaviour
    {
    }
}
