/*
 * Declares a Unity component with no members, so attaching it adds no behaviour of its own.
 */
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.UI.Core;
using DorlaVia.Utils;
using strange.extensions.context.api;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class LabCardSelectorController : MonoBehaviour
    {
    }
}
