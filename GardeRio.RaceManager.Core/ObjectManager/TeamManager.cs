/*
 * Filters teams by status and inserts them, storing the new id on the object.
 */
using System.Collections.Generic;
using System.Linq;
using GardeRio.RaceManager.Core.ObjectModel;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    internal static class TeamManagerExtended
    {
        public static IQueryable<Team> SelectByStatus(
            this IQueryable<Team> table,
            TeamStatus status)
        {
            return table.Where(e => e.Status == status);
        }
    }

    public class TeamManager : BaseManager<TeamManager, Team>
    {
        public List<Team> SelectActive()
        {
            // Active means status Действителен; the filter joins the table query before ToList
            // runs it.
            return Table.SelectByStatus(TeamStatus.Действителен).ToList();
        }

        public int Create(Team team)
        {
            return team.Id = Insert(team);
        }
    }
}
