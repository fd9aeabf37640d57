namespace Assets.ExternalAssets.DorlaVia.View.Window
{
    /// <summary>
    /// A screen controller that wants to hear the window manager's events.
    /// </summary>
    public interface IWindowManagerUpdateCallback
    {
        void OnWindowManagerUpdate(WindowEventType eventType, WindowDetail windowDetail);
    }
}
