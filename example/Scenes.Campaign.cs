/*
 * Builds the campaign's data and its screen. AddCampaignManagers reads Campaign.json, turns each
 * season entry into a SoccerSeason with its matches, and gives the list to the campaign manager.
 * The manager's links are initialized only after the seasons are set. BuildCampaignScreen makes an
 * inactive season preset with one match slot per campaign match ID, plus a scroll controller that
 * starts with no seasons and holds the preset. The pointer's ButtonStartMatch is the button the
 * match scenario waits for by name.
 */
using System;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data.Campaign;
using Assets.Scripts.Screens.CampaignScreen;
using Assets.Scripts.Screens.CampaignScreen.Display;
using Assets.Scripts.SoccerMatchManager;
using Assets.ExternalAssets.DorlaVia.View.Screen;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Example.Inspector;

namespace Example
{
    /// <summary>The campaign: its seasons in the managers scene, and the campaign screen.</summary>
    public static partial class Scenes
    {
        static partial void RegisterCampaignScenes()
        {
            Engine.RegisterScene(ScreenIDs.CAMPAIGN_SCREEN, BuildCampaignScreen);
        }

        /// <summary>The campaign manager with the seasons of Campaign.json, linked once they are set.</summary>
        static partial void AddCampaignManagers(Transform managers)
        {
            var data = DataFile("Campaign.json");
            var campaign = Make<SoccerCampaignsManager>("SoccerCampaignsManager", m =>
            {
                // Only the default background is defined, with its sprite loaded from Resources;
                // SetField writes the definitions by field name.
                var background = new CampaignBackgroundDefinition { ID = CampaignBackgroundID.Default, BackgroundSprite = Resources.Load<Sprite>("Backgrounds/Campaign") };
                SetField(m, "CampaignBackgroundDefinitions", new[] { background });
                // Seasons keep the order of the JSON array.
                m.Seasons = data["Seasons"].Select(CampaignSeason).ToList();
            }, managers);
            // Called after Make returns, so the seasons assigned in the builder are in place when
            // the links are made.
            campaign.InitializeLinks();
        }

        private static ASeason CampaignSeason(JToken data)
        {
            // Asset builds the season from its JSON entry; Initialize then gets its matches, each
            // a new SoccerMatch populated from its own entry and typed as ASeasonMatch.
            var season = Asset<SoccerSeason>(data);
            season.Initialize(data["Matches"].Select(m => (ASeasonMatch)Populate(new SoccerMatch(), m)).ToList());
            return season;
        }

        /// <summary>
        /// The season pager: a page per season cloned from the season preset (a match slot per
        /// campaign match ID), the country header, the season's reward and the pointer on the current
        /// match, whose button starts it.
        /// </summary>
        private static void BuildCampaignScreen()
        {
            var screen = Make<BaseScreenController>("ScreenController");
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            prefabs.transform.SetParent(screen.transform, false);
            var seasonPreset = Make<SeasonController>("SeasonPreset", s =>
            {
                s.gameObject.AddComponent<SeasonView>();
                // One match slot per value of CampaignMatchIDs.ID, with the object named by the
                // enum value and UniqueID set to the ID's string form.
                s.MatchControllers = Enum.GetValues(typeof(CampaignMatchIDs.ID)).Cast<CampaignMatchIDs.ID>()
                    .Select(id => Make<SeasonMatchController>(id.ToString(), c =>
                    {
                        c.UniqueID.Value = CampaignMatchIDs.ToString(id);
                        c.View = Make<SeasonMatchView>("View", v =>
                        {
                            v.StadiumBkg = Make<MatchBackgrounDisplay>("StadiumBkg", null, v.transform);
                            // Range(1, 3) yields 1, 2 and 3, giving the children Star1, Star2 and
                            // Star3.
                            v.ToggleDisplays = Enumerable.Range(1, 3).Select(i => Make<ToggleImage>("Star" + i, null, v.transform)).ToArray();
                        }, c.transform);
                    }, s.transform)).ToArray();
            }, prefabs.transform);

            Make<CampaignScrollController>("CampaignScrollController", c =>
            {
                // SeasonControllers starts empty; the only season object built here is the preset
                // under the inactive Prefabs object.
                c.SeasonControllers = new SeasonController[0];
                c.SeasonPreset = seasonPreset.gameObject;
                c.MatchRequirementDisplay = Make<MatchRequirementDisplay>("MatchRequirementDisplay", null, c.transform);
                c.CountryDisplay = Make<CountryDisplay>("CountryDisplay", null, c.transform);
                c.SeasonRewardController = Make<BriefcaseRewardController>("SeasonReward", null, c.transform);
                // The pointer is linked back to its scroll controller, and ButtonStartMatch is the
                // name Program.MatchControls searches for.
                c.LastLevelPointer = Make<LastLevelPointerController>("LastLevelPointer", p =>
                {
                    p.ScrollController = c;
                    Make<Button>("ButtonStartMatch", null, p.transform);
                }, c.transform);
            }, screen.transform);
        }
    }
}
