/*
 * Serialized league data holding an ordered list of SoccerMatchSO entries. It gives the ASeasonSO
 * base its match access: add, look up by index or by ID, and count.
 */
using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem
{
    public class MultiplayerLeagueSO : ASeasonSO
    {
        [SerializeField] private List<SoccerMatchSO> _matches;

        internal List<SoccerMatchSO> Matches
        {
            get { return _matches; }
        }

        public override void WriteDefaults()
        {
            base.WriteDefaults();

            // Replaces the list with an empty one, dropping any matches already stored.
            _matches = new List<SoccerMatchSO>();
        }

        public override ASeasonMatchSO AddMatch()
        {
            SoccerMatchSO so = new SoccerMatchSO();
            // Appends, so the new match's index equals the count before the call.
            _matches.Add(so);

            return so;
        }

        public override ASeasonMatchSO GetMatch(int index)
        {
            // Indices at or past the count give null instead of throwing.
            if (index < _matches.Count)
            {
                return _matches[index];
            }

            return null;
        }

        public override ASeasonMatchSO GetMatch(string matchID)
        {
            for (int i = 0; i < _matches.Count; i++)
            {
                SoccerMatchSO match = _matches[i];

                // The first match with an equal ID wins, so later duplicates are never returned.
                // No match gives null.
                if (match.ID == matchID)
                {
                    return match;
                }
            }

            return null;
        }

        public override int GetMatchCount()
        {
            return _matches.Count;
        }
    }
}
