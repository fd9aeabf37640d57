namespace Assets.Scripts.Mobile.PlayfabUtils
{
    /// <summary>
    /// How the player signs in to the server: as a guest on this device, or with a provider.
    /// </summary>
    public enum PlayfabLoginType
    {
        Guest,
        Facebook
    }
}
