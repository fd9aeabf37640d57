// DOTween (DG.Tweening) is only imported by the game's scripts, never called: one empty marker type keeps
// the namespace.
namespace DG.Tweening { internal class Marker { } }
