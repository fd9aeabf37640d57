using Assets.Scripts.Data;
using static Assets.Scripts.Data.GlobalData;
using DorlaVia.I2Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Requires a Button on the same object and children named "icon", "TextSound" and "TextMusic";
    /// Awake throws if any of them is missing.
    /// </summary>
    [RequireComponent(typeof (Button))]
    public class SoundButtonController : MonoBehaviour
    {
        public Sprite MusicSoundOnSprite;
        public Sprite MusicSoundOffSprite;
        public Sprite SoundOnSprite;
        public I2TermSelector MusicOnTerm;
        public I2TermSelector MusicOffTerm;
        public I2TermSelector SoundOnTerm;
        public I2TermSelector SoundOffTerm;

        #region private\protected members

        /// <summary>
        /// Total Status options for sound button
        /// </summary>
        private enum SoundStatus
        {
            /// <summary>
            /// Settings are - Music and Sound are ON
            /// </summary>
            MusicSoundOn,

            /// <summary>
            /// Settings are - Music is OFF and Sound is ON
            /// </summary>
            SoundOn,

            /// <summary>
            /// Settings are - Music and Sound are OFF
            /// </summary>
            MusicSoundOff
        }

        private Button _soundButton; // ссылка на компонент Button
        private Image _soundButtonIcon; // иконка кнопки
        private I2.Loc.Localize _soundLocalize; // локализованный текст звуков
        private I2.Loc.Localize _musicLocalize; // локализованный текст музыки

        private SoundStatus _buttonStatus; // текущий статус отображения кнопки

        #endregion

        #region mono funcs

        private void Awake()
        {
            _soundButton = GetComponent<Button>();
            _soundButtonIcon = _soundButton.transform.Find("icon").GetComponent<Image>();
            _soundLocalize = _soundButton.transform.Find("TextSound").GetComponent<I2.Loc.Localize>();
            _musicLocalize = _soundButton.transform.Find("TextMusic").GetComponent<I2.Loc.Localize>();
        }
        /// <summary>
        /// Listener is added on enable and removed on disable so that re-enabling the object never
        /// registers the handler twice.
        /// </summary>
        private void OnEnable()
        {
            // регистрируем обработчик для события OnClick
            _soundButton.onClick.AddListener(SwitchSoundStatus);
        }
        private void OnDisable()
        {
            // удаляем ранее назначенный обработчик для события OnClick, если выключаем объект
            _soundButton.onClick.RemoveListener(SwitchSoundStatus);
        }

        /// <summary>
        /// The starting status is read once from the saved settings; if music is on while sound is
        /// off, the button shows everything off.
        /// </summary>
        private void Start()
        {
            // для начала определим, какой статус отображать
            if (ApplicationData.MusicEnabled
                && ApplicationData.SoundEnabled) // если и музыка и звуки включены

                SetNewStatus(SoundStatus.MusicSoundOn); // то начинаем с этого стейта
            else if (ApplicationData.SoundEnabled) // иначе если звуки еще включены
                SetNewStatus(SoundStatus.SoundOn); // то включены только звуки
            else // иначе все выключена
                SetNewStatus(_buttonStatus = SoundStatus.MusicSoundOff); // и выключаем все)
        }

        #endregion

        #region private\protected funcs

        /// <summary>
        /// смена статуса по нажатию на кнопку
        /// </summary>
        private void SwitchSoundStatus()
        {
            // Each click moves one step through the cycle: both on, then music off, then both off,
            // then back to both on.
            switch (_buttonStatus)
            {
                case SoundStatus.MusicSoundOn:
                    // The click sound plays before sound is changed, so it is heard when turning
                    // music off and when turning everything back on.
                    SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                    SoundModel.Instance.SetIsMusicEnabled(false);
                    SetNewStatus(SoundStatus.SoundOn);
                    break;
                // No click sound here, because this click turns sound effects off.
                case SoundStatus.SoundOn:
                    SoundModel.Instance.SetIsSoundEnabled(false);
                    SetNewStatus(SoundStatus.MusicSoundOff);
                    break;
                case SoundStatus.MusicSoundOff:
                    SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                    SoundModel.Instance.SetIsMusicEnabled(true);
                    SoundModel.Instance.SetIsSoundEnabled(true);
                    SetNewStatus(SoundStatus.MusicSoundOn);
                    break;
            }
        }

        /// <summary>
        /// выставляем новый статус для кнопки
        /// </summary>
        private void SetNewStatus(SoundStatus newStatus)
        {
            // Store the status first so the next click starts from the status shown, not from the
            // saved settings.
            _buttonStatus = newStatus;
            // A status with music on and sound off never appears, so there is no sprite or term
            // for it.
            if (newStatus == SoundStatus.SoundOn)
            {
                _soundButtonIcon.sprite = SoundOnSprite;
                _soundLocalize.Term = SoundOnTerm.Term;
                _musicLocalize.Term = MusicOffTerm.Term; // локализованный текст для нового статуса
            }
            else if (newStatus == SoundStatus.MusicSoundOff)
            {
                _soundButtonIcon.sprite = MusicSoundOffSprite;
                _soundLocalize.Term = SoundOffTerm.Term;
                _musicLocalize.Term = MusicOffTerm.Term; // локализованный текст для нового статуса
            }
            else
            {
                _soundButtonIcon.sprite = MusicSoundOnSprite;
                _soundLocalize.Term = SoundOnTerm.Term;
                _musicLocalize.Term = MusicOnTerm.Term; // локализованный текст для нового статуса
            }
        }

        #endregion
    }
}
