/*
 * Picks which cross-promoted game to show from a server-provided list. GetActualCrossPromo walks
 * Games in order and skips names listed in ShowedGames. It also skips names shown at least
 * MAX_PROMO_SHOW times, per the client counters in GlobalData.StatsData.NumOfShowedPromo.
 * CrossPromoRecord is the server entry and CrossPromoInfo the client's per-game show counter.
 */
using System.Collections.Generic;
using Assets.Scripts.Data;

namespace Assets.Scripts.Playfab.Data
{
    /// <summary>
    /// данные по играм с сервера
    /// </summary>
    [System.Serializable]
    public class CrossPromoManager
    {
        public List<CrossPromoRecord> Games;

        //иногда есть потребность скрыть игру из плашек
        public List<string> ShowedGames;

        /// <summary>
        /// Returns null when the list is empty or every game is skipped. Games and ShowedGames must
        /// both be non-null.
        /// </summary>
        public CrossPromoRecord GetActualCrossPromo()
        {
            for (int i = 0; i < Games.Count; i++)
            {
                string name = Games[i].Name;
                if (ShowedGames.Contains(name) ||
                    IsGameShowedEnough(name))
                {
                    continue;
                }
                
                return Games[i];
            }
            
            return null;
        }

        /// <summary>
        /// Only the first counter with a matching name is checked, and a game with no counter is
        /// not shown enough. Example: with a limit of 3, NumOfShows 3 returns true and 2 returns
        /// false.
        /// </summary>
        private bool IsGameShowedEnough(string gameName)
        {
            for (int i = 0; i < GlobalData.StatsData.NumOfShowedPromo.Count; i ++)
            {
                CrossPromoInfo crossPromoInfo = GlobalData.StatsData.NumOfShowedPromo[i];
                if (crossPromoInfo.Name == gameName)
                {
                    if (crossPromoInfo.NumOfShows >= GlobalData.StatsData.MAX_PROMO_SHOW)
                    {
                        return true;
                    }

                    return false;
                }
            }

            return false;
        }
    }
    
    /// <summary>
    /// запись о игре
    /// </summary>
    [System.Serializable]
    public class CrossPromoRecord
    {
        public string Name;
        public string ThumbUrl;
        public string PicUrl;
        public string GPlayUrl;
    }
    
    /// <summary>
    /// на клиенте. сколько показов каждой игре было на клиенте
    /// </summary>
    [System.Serializable]
    public class CrossPromoInfo
    {
        public string Name;
        public int NumOfShows;

        public CrossPromoInfo (string name, int numOfShows)
        {
            Name = name;
            NumOfShows = numOfShows;
        }
    }
}
