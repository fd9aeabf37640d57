using UnityEngine;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Receives the events of the upgrade and evolve animations; the window holds it as set in
    /// the inspector.
    /// </summary>
    public class UpgradingAnimEvents : MonoBehaviour
    {
    }
}
