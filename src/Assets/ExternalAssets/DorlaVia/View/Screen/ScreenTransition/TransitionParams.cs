namespace Assets.ExternalAssets.DorlaVia.View.Screen.ScreenTransition
{
    /// <summary>
    /// Optional settings for one run of a transition.
    /// </summary>
    public class TransitionParams
    {
    }
}
