namespace DorlaVia.Utils
{
    /// <summary>
    /// How ScreenshotHelper captures the screen: straight from the active render target, or by
    /// rendering every camera into a texture first.
    /// </summary>
    public enum CaptureMethod
    {
        SimpleTex,
        RenderToTex
    }
}
