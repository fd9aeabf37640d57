namespace Assets.ExternalAssets.DorlaVia.View.Screen
{
    /// <summary>
    /// Preload: loaded with the preload and kept loaded. UnloadOnExit: loaded when shown and
    /// unloaded when left.
    /// </summary>
    public enum ScreenPreloadType
    {
        Preload,
        UnloadOnExit
    }
}
