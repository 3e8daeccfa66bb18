/*
 * Extension methods that hand a championship team to the singleton managers, either to update its
 * row or to fetch the racers who race for it in one netting.
 */
using System.Collections.Generic;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    using GardeRio.RaceManager.Core.Core;
    using GardeRio.RaceManager.Core.ObjectManager;

    public static class ChampTeamHelper
    {
        public static int Save(this ChampTeam champTeam)
        {
            return ChampTeamManager.Instance.Update(champTeam);
        }

        /// <summary>
        /// The query runs entirely in CarclassRacerManager.TeamRacers, which receives both the team
        /// and the netting.
        /// </summary>
        public static List<CarclassRacer> GetRacers(this ChampTeam champTeam, INetting netting)
        {

            return CarclassRacerManager.Instance.TeamRacers(champTeam, netting);
        }
    }
}
