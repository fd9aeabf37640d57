using Assets.ExternalAssets.DorlaVia.View.Window;

namespace Assets.Scripts.Core.View.Window
{
    /// <summary>
    /// A window with the window manager's default behaviour: prepared with the context it is
    /// opened with, closed by its own buttons or the back key.
    /// </summary>
    public class DefaultWindowController : BaseWindowController
    {
    }
}
