/*
 * In-memory clan model filled from PlayFab shared-group results. LoadClan stores an ID and asks
 * PlayfabManager for the clan with a null callback. SetUpClan reads the member list and the
 * optional "Settings" JSON entry. LoadClanMembersInfo requests one profile per member, and
 * LoadedMember counts the responses down, dispatching SignalOnMembersLoaded when the count reaches
 * zero.
 */
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using System.Collections.Generic;
using Assets.Scripts.Playfab;
using DorlaVia.Utils;
using strange.extensions.signal.impl;


namespace Assets.Scripts.Data.Multiplayer
{
    public class ClanData
    {
        public string ClanID = string.Empty;
        /// <summary>
        /// True whenever ClanID is not the empty string; the private setter ignores any value.
        /// </summary>
        public bool IsInClan { get { return ClanID != string.Empty; } private set { } }
        public string ClanName = string.Empty;
        public int MaxMembers;
        public string[] Members;
        public int FlagData;
        public int CrownLimit;
        public bool IsPrivate;
        public string Owner = string.Empty;
        public List<PlayerProfileModel> MembersInfo;
        /// <summary>
        /// Number of profile responses still expected. LoadClanMembersInfo resets it to
        /// Members.Length.
        /// </summary>
        private int _loadingMembers = 1;

        public object JSonObject { get; private set; }

        readonly Signal _signalOnMembersLoaded = new Signal();
        public Signal SignalOnMembersLoaded { get { return _signalOnMembersLoaded; } }

        public ClanData()
        {

        }


        /// <summary>
        /// An empty ID is ignored and the current ClanID is kept. The request passes no callback,
        /// so its result is handled elsewhere.
        /// </summary>
        public void LoadClan(string ClanID)
        {
            if (ClanID != string.Empty)
            {
                this.ClanID = ClanID;
                PlayfabManager.Instance.GetClan(ClanID, null);
            }
        }

        public void SetUpClanSettings(string clanName, int clanFlag, int clanMaxMembers, string owner, bool isPrivate, int crownLimit)
        {
            ClanName = clanName;
            FlagData = clanFlag;
            MaxMembers = clanMaxMembers;
            Owner = owner;
            IsPrivate = isPrivate;
            CrownLimit = crownLimit;
        }

        public void SetUpClan(GetSharedGroupDataResult data)
        {
            // Replaces the member list with the group's members; LoadClanMembersInfo relies on
            // this array.
            Members = data.Members.ToArray();
            Dictionary<string, SharedGroupDataRecord> recordedData = data.Data;

            // Only the "Settings" entry is read, and each key in it is optional: a missing key
            // keeps the field's previous value. The "as string" casts give null for a value that
            // is not a string, and Convert throws on text it cannot parse.
            if (data.Data.ContainsKey("Settings"))
            {
                var settings = JsonWrapper.DeserializeObject<PlayFab.Json.JsonObject>(data.Data["Settings"].Value);
                if (settings != null)
                {
                    if (settings.ContainsKey("ClanID"))
                    {
                        ClanID = settings["ClanID"] as string;
                    }

                    if (settings.ContainsKey("ClanName"))
                    {
                        ClanName = settings["ClanName"] as string;
                    }

                    if (settings.ContainsKey("ClanMaxMembers"))
                    {
                        MaxMembers = Convert.ToInt32(settings["ClanMaxMembers"]);
                    }

                    if (settings.ContainsKey("ClanFlag"))
                    {
                        FlagData = Convert.ToInt32(settings["ClanFlag"]);
                    }

                    if (settings.ContainsKey("Private"))
                    {
                        IsPrivate = Convert.ToBoolean(settings["Private"]);
                    }

                    if (settings.ContainsKey("Owner"))
                    {
                        Owner = settings["Owner"] as string;
                    }

                    if(settings.ContainsKey("CrownLimit"))
                    {
                        CrownLimit = Convert.ToInt32(settings["CrownLimit"]);
                    }
                }
            }
        }

        public void LoadClanMembersInfo()
        {
            PlayerProfileViewConstraints constraints = new PlayerProfileViewConstraints()
            {
                ShowDisplayName = true,
                ShowLocations = true,
                ShowStatistics = true
            };

            // Members must be set first, normally by SetUpClan, because its length starts the
            // countdown.
            _loadingMembers = Members.Length;
            MembersInfo = new List<PlayerProfileModel>();

            PlayfabManager.Instance.GetUsersProfiles(Members, constraints, LoadedMember, 0.1f);
        }

        void LoadedMember(GetPlayerProfileResult result)
        {
            // Every response counts down, including null ones, so a failed profile does not block
            // the signal. For example, with 3 members and one null result, 2 profiles are stored
            // and the signal fires on the third response. Profiles are added in arrival order.
            _loadingMembers--;
            if (result != null)
            {
                MembersInfo.Add(result.PlayerProfile);
            }
            // Any response that arrives after the count reaches zero dispatches the signal again.
            if (_loadingMembers <= 0)
            {
                _signalOnMembersLoaded.Dispatch();
            }
        }
    }
}
