/*
 * Shows one star requirement of a level as localized text. The requirement kind picks the I2 term.
 * The three numeric kinds first set the named parameter to the given value so the text can carry
 * it, and an optional toggle shows whether the requirement was met. Any other requirement kind
 * throws.
 */
using System;
using static Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem.StarRequirement;
using Assets.ExternalAssets.DorlaVia.View.Effect;
using Assets.Scripts.Core.Graphic;
using DorlaVia.I2Utils;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class StarRequirementDisplay : MonoBehaviour
    {
        public ToggleDisplays ToggleDisplays;
        public I2.Loc.Localize Localize;
        public I2.Loc.LocalizationParamsManager LocalizationParamsManager;
        public I2TermSelector WinTerm;
        public I2TermSelector MinGoalsTerm;
        public I2TermSelector OpponentGoalsTerm;
        public I2TermSelector MaxPlayersEliminated;
        public string ParamID;

        public void Setup(Requirement requirement, string paramValue, bool completed)
        {
            LocalizationParamsManager.EnsureEnabled();
            switch (requirement)
            {
                // Win takes no value, so paramValue is not used for it.
                case Requirement.Win:
                    Localize.Term = WinTerm.Term;
                    // The toggle is optional; without it only the text changes.
                    if (ToggleDisplays != null)
                        ToggleDisplays.SetState(completed);
                    break;
                case Requirement.MinScoredGoals:
                    LocalizationParamsManager.SetParameterValue(ParamID, paramValue);
                    Localize.Term = MinGoalsTerm.Term;
                    if (ToggleDisplays != null)
                        ToggleDisplays.SetState(completed);
                    break;
                case Requirement.MaxOpponentGoals:
                    LocalizationParamsManager.SetParameterValue(ParamID, paramValue);
                    Localize.Term = OpponentGoalsTerm.Term;
                    if (ToggleDisplays != null)
                        ToggleDisplays.SetState(completed);
                    break;
                case Requirement.MaxPlayersEliminated:
                    LocalizationParamsManager.SetParameterValue(ParamID, paramValue);
                    Localize.Term = MaxPlayersEliminated.Term;
                    if (ToggleDisplays != null)
                        ToggleDisplays.SetState(completed);
                    break;
                default:
                    // An unknown kind throws before any term or parameter is set, so the shown
                    // text and the toggle stay as they were.
                    throw new ArgumentOutOfRangeException(nameof(requirement));
            }
        }
    }
}
