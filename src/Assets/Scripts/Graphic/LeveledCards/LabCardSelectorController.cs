using Assets.ExternalAssets.I2.Loc;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Objects.CardsDeck;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Abilities;
using Assets.Scripts.Objects.LeveledCards.Player;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Quests;
using Assets.Scripts.Objects.StaticUnits;
using Assets.Scripts.Services;
using Assets.Scripts.Services.Data;
using Assets.Scripts.UI.Core;
using Assets.Scripts.UI.Map.StaticUnit.Surmount;
using Assets.Scripts.UI.Popup;
using DorlaVia.Utils;
using strange.extensions.context.api;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// A MonoBehaviour with no members, so adding it to an object adds no behaviour.
    /// </summary>
    public class LabCardSelectorController : MonoBehaviour
    {
    }
}
