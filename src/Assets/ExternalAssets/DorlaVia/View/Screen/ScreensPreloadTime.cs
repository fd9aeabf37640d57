/*
 * Names two moments for preloading screens: at start, or on the first screen change.
 */
namespace Assets.ExternalAssets.DorlaVia.View.Screen
{
    public enum ScreensPreloadTime
    {
        OnStart,
        OnFirstScreenChange
    }
}
