/*
 * Writes a currency amount as plain digits in a text field and shows only the icon whose index
 * matches the currency's enum value.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Core.Dough.View
{
    /// <summary>
    /// Shows an amount of a currency, with that currency's icon when one is set for it.
    /// </summary>
    public class CurrencyDisplay : MonoBehaviour
    {
        public TextMeshProUGUI ValueText;
        public GameObject[] CurrencyIcons;

        public void SetCurrency(CurrencyAmount amount)
        {
            if (CurrencyIcons != null)
            {
                for (int i = 0; i < CurrencyIcons.Length; i++)
                {
                    if (CurrencyIcons[i] != null)
                    {
                        // Example: Diamonds is 1, so only CurrencyIcons[1] is shown. Null entries
                        // are skipped, and an ID past the array's end hides every icon.
                        CurrencyIcons[i].SetActive(i == (int) amount.ID);
                    }
                }
            }
            SetCurrency(amount.Value);
        }

        public void SetCurrency(CurrencyID id, long value)
        {
            SetCurrency(new CurrencyAmount(id, value));
        }

        public void SetCurrency(long value)
        {
            if (ValueText != null)
            {
                // The default long format has no digit grouping, so 1500 shows as "1500".
                ValueText.text = value.ToString();
            }
        }
    }
}
