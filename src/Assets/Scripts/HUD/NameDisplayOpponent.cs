using TMPro;
using UnityEngine;

namespace Assets.Scripts.HUD
{
    /// <summary>
    /// The opponent's name in the match HUD.
    /// </summary>
    public class NameDisplayOpponent : MonoBehaviour
    {
        public TextMeshProUGUI NameText;

        public void SetName(string opponentName)
        {
            NameText.text = opponentName;
        }
    }
}
