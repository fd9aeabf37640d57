/*
 * Shows a required and an owned star count in two text fields. Each property setter stores the
 * number and writes its decimal text to the matching field straight away. Reading a property
 * returns the stored number without touching the text.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class StarsRequirementController : MonoBehaviour
    {
        public TextMeshProUGUI OwnedStarsText;
        public TextMeshProUGUI RequiredStarsText;

        private int _requiredStars;
        private int _ownedStars;

        public int RequiredStars
        {
            get { return _requiredStars; }
            set { SetRequiredStars(value); }
        }

        public int OwnedStars
        {
            get { return _ownedStars; }
            set { SetOwnedStars(value); }
        }

        private void SetOwnedStars(int value)
        {
            _ownedStars = value;
            OwnedStarsText.text = _ownedStars.ToString();
        }

        private void SetRequiredStars(int value)
        {
            _requiredStars = value;
            RequiredStarsText.text = _requiredStars.ToString();
        }
    }
}
