namespace Assets.ExternalAssets.DorlaVia.View.Screen
{
    /// <summary>
    /// Shows how far a screen has loaded, 0 to 1.
    /// </summary>
    public interface IProgressDisplay
    {
        float Progress { set; }
    }
}
