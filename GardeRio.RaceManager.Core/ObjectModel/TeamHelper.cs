/*
 * Extension methods that let a team insert or update itself through the TeamManager singleton.
 */
using System.Xml.Serialization;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    public static class TeamHelper
    {
        public static int Create(this Team team)
        {
            return team.Id = TeamManager.Instance.Insert(team);
        }

        public static int Save(this Team team)
        {
            return TeamManager.Instance.Update(team);
        }
    }
}
