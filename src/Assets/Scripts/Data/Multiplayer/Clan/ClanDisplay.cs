/*
 * Shows the player's clan panel from the PlayFab clan state and redraws it each time that state
 * reports its members loaded. Enabling subscribes and draws at once. Disabling unsubscribes only
 * while the manager still exists. Each visible draw destroys the member objects it made before and
 * makes one per member.
 */
using System.Collections.Generic;
using Assets.Scripts.Playfab;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Data.Multiplayer.Clan
{
    /// <summary>
    /// The player's clan: its name, its badge and its members (names, and a flag each, a copy of
    /// MemberPrefab under Members), shown when the clan's members have loaded; hidden while the
    /// player is in no clan.
    /// </summary>
    public class ClanDisplay : MonoBehaviour
    {
        public GameObject Panel;
        public TextMeshProUGUI ClanName;
        public TextMeshProUGUI MemberNames;
        public BadgeShow Badge;
        public FlagDisplayMember MemberPrefab;
        public Transform Members;

        private readonly List<FlagDisplayMember> _members = new List<FlagDisplayMember>();

        private void OnEnable()
        {
            PlayfabManager.Instance.Clan.SignalOnMembersLoaded.AddListener(Show);
            // Draws at once, so members that loaded before the panel was enabled still show.
            Show();
        }

        private void OnDisable()
        {
            // The manager may already be gone, as on shutdown, so removing the listener is skipped
            // then.
            if (PlayfabManager.Instance != null)
                PlayfabManager.Instance.Clan.SignalOnMembersLoaded.RemoveListener(Show);
        }

        private void Show()
        {
            var clan = PlayfabManager.Instance.Clan;
            // Stays hidden both outside a clan and until MembersInfo has loaded.
            Panel.SetActive(clan.IsInClan && clan.MembersInfo != null);
            if (!Panel.activeSelf)
                return;
            ClanName.text = clan.ClanName;
            Badge.SetupFlagFromHash(clan.FlagData);
            foreach (var member in _members)
                Destroy(member.gameObject);
            _members.Clear();
            var names = new List<string>();
            foreach (var profile in clan.MembersInfo)
            {
                var member = Instantiate(MemberPrefab, Members);
                member.gameObject.SetActive(true);
                // Only the first location counts; a member with none gets an empty country code.
                member.SetFlag(profile.Locations != null && profile.Locations.Count > 0 ? profile.Locations[0].CountryCode.ToString() : string.Empty);
                _members.Add(member);
                // Falls back to the player ID when the member has no display name.
                names.Add(profile.DisplayName ?? profile.PlayerId);
            }
            MemberNames.text = string.Join("\n", names);
        }
    }
}
