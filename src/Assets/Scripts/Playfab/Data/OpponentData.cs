/*
 * Plain data holder for one opponent's identity, crowns, country, XP, type, clan and card setups;
 * clan name and ID start as empty strings.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Screens.LevelScreen;

namespace Assets.Scripts.Playfab.Data
{
    public class OpponentData
    {
        public string PlayfabID;
        public string Name;
        public int Crowns;
        public string Country;
        public int XP;
        public OpponentType Type;
        public int ClanBadgeHash;
        public List<LevelCardSetup> Cards;

        public string ClanName = string.Empty;
        public string ClanID = string.Empty;
    }
}
