/*
 * Extension methods on Championship that forward each call to the matching singleton manager. They
 * cover creating and saving the championship, registering and removing racers, adding and removing
 * teams, and listing teams and car classes. Each call goes straight to the database through its
 * manager and returns that manager's result unchanged.
 */
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.ObjectModel;
using System.Collections.Generic;

namespace GardeRio.RaceManager.Core.ObjectLogic
{
    public static class ChampionshipHelper
    {
        public static Championship Create(this Championship champ)
        {
            return ChampionshipManager.Instance.Create(champ);
        }
        /// <summary>
        /// An Id of 0 marks a championship not yet stored, so it goes to Create, which inserts it
        /// and links every car class. Any other Id goes to Edit, which updates the existing row.
        /// </summary>
        public static Championship Save(this Championship champ)
        {
            return ((champ.Id == 0) ? ChampionshipManager.Instance.Create(champ) : ChampionshipManager.Instance.Edit(champ));
        }

        /// <summary>
        /// Returns null when the racer is already registered in this championship.
        /// </summary>
        public static ChampRacer AddRacer(this Championship champ, Racer racer)
        {
            return ChampRacerManager.Instance.SetRacerForChamp(champ, racer);
        }
        /// <summary>
        /// Besides the ChampRacer row, this removes the racer's car class and netting rows, and
        /// returns false if the pair was not registered.
        /// </summary>
        public static bool DelRacer(this Championship champ, ChampRacer racer)
        {
            return ChampRacerManager.Instance.DelRacer(racer);
        }

        public static ChampTeam AddTeam(this Championship champ, Team team)
        {
            return ChampTeamManager.Instance.AddTeamToComp(champ, team);
        }
        public static bool DelTeam(this Championship champ, ChampTeam team)
        {
            return ChampTeamManager.Instance.DelTeam(team);
        }

        public static List<ChampTeam> GetChampTeams(this Championship champ)
        {
            return ChampTeamManager.Instance.GetChampTeams(champ);
        }

        public static List<ChampCarclass> GetChampCarclasses(this Championship champ)
        {
            return ChampCarclassManager.Instance.GetChampCarclasses(champ);
        }
    }
}
