// Replacement for the Unity UI Extensions outline effects (UnityEngine.UI.Extensions): components that
// hold their effect colour; nothing is drawn.
namespace UnityEngine.UI.Extensions
{
    public class NicerOutline : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class BestFitOutline : Shadow { }
}
