using UnityEngine;

namespace DorlaVia.View.Event
{
    /// <summary>
    /// A view that takes part in the screen's view tree, such as the root of the open windows.
    /// </summary>
    public class ViewEventBehaviour : MonoBehaviour
    {
    }
}
