namespace Assets.ExternalAssets.DorlaVia.View.Screen.ScreenTransition
{
    /// <summary>
    /// A screen transition that TransitionManager can run.
    /// </summary>
    public interface IScreenTransition
    {
    }
}
