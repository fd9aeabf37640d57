/*
 * Holds references to the parts of one card view: selection marker, background, avatar, quality,
 * level, name, the new ribbon, class, shadow and in-team images, lock and not-found states, rarity
 * effects, action buttons, a set of stat rows, the active ability and a progress bar. It declares
 * no methods of its own and relies on SingleButtonViewBehaviour for any behaviour.
 */
using Assets.ExternalAssets.DorlaVia.View;
using Assets.Scripts.Graphic.LeveledCards.Player;
using I2.Loc;
using Assets.Scripts.UI.Core;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class CardView : SingleButtonViewBehaviour
    {
        public RectTransform RootTransform;
        public GameObject Selector;
        public Image CardBackground;

        public PlayerAvatarController AvatarController;

        public TextMeshProUGUI QualityText;

        /// <summary>
        /// The level number and its label are separate texts. LevelTextGO is the object that holds
        /// them as a group.
        /// </summary>
        public GameObject LevelTextGO;
        public TextMeshProUGUI LevelNumText;
        public TextMeshProUGUI LevelLabelText;

        public TextMeshProUGUI Name;
        public GameObject RibbonNew;

        public Image ClassImage;
        public Image ShadowImage;
        public Image InTeamImage;

        public GameObject LockGO;
        public GameObject NotFoundGO;
        public TextMeshProUGUI OpenFromCmp;

        public Animator RarityAnimator;
        public GameObject Shining;
        public GameObject LegendaryShine;

        /// <summary>
        /// Space and Header only change the layout of the Inspector and have no effect at runtime.
        /// </summary>
        [Space(5)]
        public GameObject ButtonsRoot;
        public Button InfoButton;
        public Button UpgradeButton;
        public Button UseButton;
        public Button RemoveButton;

        [Header("Cards stats")]
        public CardDetailInfoDisplay Health;
        public CardDetailInfoDisplay Armor;
        public CardDetailInfoDisplay Shield;
        public CardDetailInfoDisplay Spike;
        public CardDetailInfoDisplay LifeDrain;
        public CardDetailInfoDisplay AttacksNum;
        public CardDetailInfoDisplay TauntBreak;
        public CardDetailInfoDisplay IgnorTaunt;
        public CardDetailInfoDisplay StealthHunter;
        public CardDetailInfoDisplay Initiative;
        public CardDetailInfoDisplay Poison;
        public CardDetailInfoDisplay Stun;
        /// <summary>
        /// These two stats use CardDetailInfoDisplaySwitchObject, unlike the CardDetailInfoDisplay
        /// used by the rows above.
        /// </summary>
        public CardDetailInfoDisplaySwitchObject Attack;
        public CardDetailInfoDisplaySwitchObject DefensPriority;

        public CardAbilityInfoDisplay ActiveAbility;

        public CardProgressBar ProgressBar;
    }
}
