/*
 * Shows one row of the active-slot table and keeps its level and running player count in public
 * fields, which the parent display reads back.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Screens.AlbumScreen
{
    public class AlbumActivePlayerEntryDisplay : MonoBehaviour
    {
        public TextMeshProUGUI LevelText;
        public TextMeshProUGUI ActivePlayersText;

        public int Level;
        public int ActivePlayer;

        public void SetLevelAndActive(int level, int activePlayer)
        {
            // Without both text fields the row hides itself and leaves Level and ActivePlayer
            // unchanged.
            if (!LevelText || !ActivePlayersText)
            {
                gameObject.SetActive(false);
                return;
            }
            Level = level;
            ActivePlayer = activePlayer;
            LevelText.text = level.ToString();
            ActivePlayersText.text = activePlayer.ToString();
        }
    }
}
