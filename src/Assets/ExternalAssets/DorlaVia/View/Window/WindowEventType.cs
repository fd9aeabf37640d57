namespace Assets.ExternalAssets.DorlaVia.View.Window
{
    /// <summary>
    /// FirstOpen: a window opened while none was open. AllClosed: the last open window closed.
    /// </summary>
    public enum WindowEventType
    {
        FirstOpen,
        AllClosed
    }
}
