/*
 * Manages the rows that link a championship team to a car class within one netting. Every query is
 * filtered by championship, team and netting. Objects returned from AddCarclass and Carclasses
 * have AutoSave switched on.
 */
using System.Collections.Generic;
using System.Linq;
using BLToolkit.Data.Linq;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    internal static class TeamCarclassManagerExtended
    {
        /// <summary>
        /// The filter reads only ChampId and TeamId from the team and Id from the netting; netting
        /// must not be null.
        /// </summary>
        public static IQueryable<TeamCarclass> Carclasses(this IQueryable<TeamCarclass> table, ChampTeam champTeam, INetting netting)
        {
            return table.Where(qr => (qr.ChampId == champTeam.ChampId) && (qr.TeamId == champTeam.TeamId) && (qr.NettingId == netting.Id));
        }
    }

    public class TeamCarclassManager : AnyBaseManager<TeamCarclassManager, TeamCarclass>
    {
        public void Update(TeamCarclass obj)
        {
            base.Update(obj);
        }

        public TeamCarclass AddCarclass(ChampTeam champTeam, Carclass carclass, INetting netting)
        {
            // Builds a new row from the team's key, the car class Id and the netting Id; inserting
            // it again with the same values could create a duplicate.
            var teamCarclass = CreateInstance();
            teamCarclass.ChampId = champTeam.ChampId;
            teamCarclass.TeamId = champTeam.TeamId;
            teamCarclass.CarclassId = carclass.Id;
            teamCarclass.NettingId = netting.Id;
            this.Insert(teamCarclass);

            teamCarclass.AutoSave = true;
            return teamCarclass;
        }

        public void DelCarclass(ChampTeam champTeam, INetting netting, TeamCarclass carclass)
        {
            // Deletes in the database, with no load, every row for this team and netting whose
            // CarclassId matches; only carclass.CarclassId is read from the argument.
            Table.Carclasses(champTeam, netting).Where(c => c.CarclassId == carclass.CarclassId).Delete();
        }

        public List<TeamCarclass> Carclasses(ChampTeam champTeam, INetting netting)
        {
            // ToList runs the query first, so AutoSave is set on the loaded objects and never sent
            // to the database as part of the query.
            return Table.Carclasses(champTeam, netting).ToList().Select(c => { c.AutoSave = true; return c; }).ToList();
        }
    }
}
