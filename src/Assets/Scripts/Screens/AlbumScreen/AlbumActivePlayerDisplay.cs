/*
 * Builds a table of how many active player slots each player level unlocks, and shows the slot
 * count for the player's current level. GetListLevelAndActive groups the unlock levels in
 * CardUpgradeConstants.ActiveCardLevelUnlock into one entry per distinct level, with the number of
 * slots unlocked there. FillDisplay builds that list once, caches it, and writes running totals
 * into the entry rows. The current count is written at the end of each FillDisplay and again
 * whenever the player's level-changed signal fires. OnEnable adds that listener and OnDisable
 * removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Scripts.Screens.AlbumScreen
{
    public class AlbumActivePlayerDisplay : MonoBehaviour
    {
        /// <summary>
        /// Built on the first FillDisplay call and reused afterwards, so later changes to the
        /// unlock table are not picked up while this component exists.
        /// </summary>
        private List<LevelAndActive> _list;
        private LevelAndActive _actualActive;
        
        /// <summary>
        /// Level is an unlock level and Active is the number of slots unlocked exactly at that
        /// level, not a running total; being a struct, list entries are changed by copying out and
        /// writing back.
        /// </summary>
        private struct LevelAndActive
        {
            public int Level;
            public int Active;

            public LevelAndActive(int level, int active)
            {
                Level = level;
                Active = active;
            }
        }


        public AlbumActivePlayerEntryDisplay[] Display;
        public TextMeshProUGUI ActualActive;

        private void OnEnable()
        {
            FillDisplay();
            PlayfabManager.Instance.Player.SignalOnLevelChanged.AddListener(RefreshActualActive);
        }

        private void OnDisable()
        {
            // Skips unsubscribing when no manager instance exists, so disabling during teardown
            // does not dereference a missing manager.
            if (PlayfabManager.Instance != null)
                PlayfabManager.Instance.Player.SignalOnLevelChanged.RemoveListener(RefreshActualActive);
        }

        private void RefreshActualActive(int level)
        {
            if (ActualActive == null)
                return;
            // Shows the number of slots for the level, not the level itself.
            ActualActive.text = CardUpgradeConstants.ActivePlayersSlots(level).ToString();
        }

        public void FillDisplay()
        {
            if (_list == null)
            {
                _list = GetListLevelAndActive();
            }
            // Rows beyond the list are hidden. Each shown row gets a running total: the list
            // (1,2),(3,1),(5,1) gives rows showing 2, 3 and 4. The total is read back from the
            // previous row's ActivePlayer, so rows must be filled in index order.
            for (int i = 0; i < Display.Length; i++)
            {
                if (i >= _list.Count)
                {
                    Display[i].gameObject.SetActive(false);
                    continue;
                }
                ;
                Display[i].gameObject.SetActive(true);
                if (i > 0)
                    Display[i].SetLevelAndActive(_list[i].Level, _list[i].Active + Display[i - 1].ActivePlayer);
                else
                    Display[i].SetLevelAndActive(_list[i].Level, _list[i].Active);
            }
            // Shows the count for the player's current level once the rows are filled.
            RefreshActualActive(PlayfabManager.Instance.Player.Level);
        }

        /// <summary>
        /// For unlock levels {0,1,3,3}, 0 is raised to 1 giving (1,1), 1 is found giving (1,2), 3
        /// is above the last level and is appended as (3,1), and the next 3 is found giving (3,2).
        /// A new level not above the last entry's is inserted one place before the last entry:
        /// {1,5,3} gives (1,1),(3,1),(5,1).
        /// </summary>
        private List<LevelAndActive> GetListLevelAndActive()
        {
            List<LevelAndActive> listLevelAndActive = new List<LevelAndActive>();
            //Fill list with players slots unlocked at which level
            for (int i = 0; i < CardUpgradeConstants.ActiveCardLevelUnlock.Length; i++)
            {
                int unlockLevel = CardUpgradeConstants.ActiveCardLevelUnlock[i];
                // Levels below 1 are treated as level 1, so slots open from the start appear on
                // the level 1 row.
                if (unlockLevel < 1) unlockLevel = 1;
                if (listLevelAndActive.Count < 1)
                {
                    var lA = new LevelAndActive();
                    lA.Level = unlockLevel;
                    lA.Active = 1;
                    listLevelAndActive.Add(lA);
                }
                else
                {
                    //if level already in list
                    var index =
                        listLevelAndActive.FindIndex(x =>
                            x.Level == unlockLevel);
                    if (index != -1)
                    {
                        var lA = listLevelAndActive[index];
                        lA.Active += 1;
                        listLevelAndActive[index] = lA;
                    }
                    else
                    {
                        var lA = new LevelAndActive();
                        lA.Level = unlockLevel;
                        lA.Active = 1;
                        if (listLevelAndActive[listLevelAndActive.Count - 1].Level < unlockLevel)
                        {
                            listLevelAndActive.Add(lA);
                        }
                        else
                        {
                            listLevelAndActive.Insert(listLevelAndActive.Count - 1, lA);
                        }
                    }
                }
            }

            return listLevelAndActive;
        }


    }
}
