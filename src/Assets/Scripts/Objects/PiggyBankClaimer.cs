using Assets.Scripts.Playfab;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Objects
{
    /// <summary>
    /// Claims a bought piggy bank: the purchase's receipt is validated on the server first, and only
    /// a validated purchase claims the balance there. The claim answers with the version of the
    /// piggy bank data it wrote, and the bank is then emptied to its initial deposit.
    /// </summary>
    public class PiggyBankClaimer
    {
        private readonly Product _product;
        private readonly int _balance;

        public PiggyBankClaimer(Product product, int balance)
        {
            _product = product;
            _balance = balance;
        }

        /// <summary>
        /// The version of the piggy bank data written by the claim; 0 until it is claimed.
        /// </summary>
        public uint DataVersion { get; private set; }

        public void Validate()
        {
            PlayfabManager.Instance.ValidateStorePurchase(_product, OnValidationResult);
        }

        private void OnValidationResult(Product product, bool validated, string errorMessage)
        {
            if (!validated)
            {
                Debug.LogWarningFormat("PiggyBankClaimer: purchase of '{0}' not validated ({1}), nothing claimed", product.definition.id, errorMessage);
                return;
            }
            PlayfabManager.Instance.ClaimPiggyBank(_balance, OnClaimed);
        }

        private void OnClaimed(uint dataVersion)
        {
            DataVersion = dataVersion;
            PiggyBankManager.Instance.Claim();
        }
    }
}
