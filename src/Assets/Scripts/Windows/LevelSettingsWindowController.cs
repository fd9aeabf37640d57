using Assets.Scripts.Data;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// The match's options window. Surrender ends the match and closes it with the result
    /// "surrender"; in the tutorial (context true) surrender is not offered.
    /// </summary>
    public class LevelSettingsWindowController : Extensions.PuppetBaseWindowController
    {
        public Button SurrenderButton;
        public Button CloseButton;

        protected internal override void PrepareToOpenWindow(object context)
        {
            SurrenderButton.gameObject.SetActive(!(context is bool && (bool) context));
        }

        private void OnEnable()
        {
            SurrenderButton.onClick.AddListener(OnSurrenderClicked);
            CloseButton.onClick.AddListener(OnCloseClicked);
        }

        private void OnDisable()
        {
            SurrenderButton.onClick.RemoveListener(OnSurrenderClicked);
            CloseButton.onClick.RemoveListener(OnCloseClicked);
        }

        private void OnSurrenderClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // The back key opens this window with no caller waiting for its answer, so surrender
            // ends the match here; the options button's own answer then finds it ended.
            FindObjectOfType<MatchManager>().Surrender();
            CloseWindow("surrender");
        }

        private void OnCloseClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            CloseWindow();
        }
    }
}
