/*
 * Lists four currencies. CurrencyDisplay picks its icon by each one's position.
 */
namespace Assets.Scripts.Core.Dough
{
    public enum CurrencyID
    {
        Coins,
        Diamonds,
        Energy,
        Shields
    }
}
