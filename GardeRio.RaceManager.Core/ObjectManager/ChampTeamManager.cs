/*
 * Lists, adds and deletes the team links of a championship. Listings are ordered by TeamId. An
 * unsaved championship with Id 0 gives an empty list in GetFromComp and GetTeams, while
 * GetChampTeams queries it anyway.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectLogic;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    public class ChampTeamManager : AnyBaseManager<ChampTeamManager, ChampTeam>
    {
        public List<ChampTeam> GetFromComp(Championship champ)
        {
            if (champ.Id == 0)
                return new List<ChampTeam>();
            // Unlike GetTeams, it does not apply Fill, so the Champ and Team references are not
            // set by this method.
            return Table.OrderBy(p => p.TeamId).Teams(champ).ToList();
        }

        public List<ChampTeam> GetTeams(Championship champ)
        {
            if (champ.Id == 0)
                return new List<ChampTeam>();
            return Table.OrderBy(p => p.TeamId).Teams(champ).Fill(champ).ToList();
        }

        public List<ChampTeam> GetChampTeams(Championship champ)
        {
            return Table.OrderBy(p => p.TeamId).Teams(champ).ToList();
        }

        public ChampTeam AddTeamToComp(Championship champ, Team team)
        {
            // Inserts only if the link is missing, so calling it twice leaves one row. Either way
            // it returns the link read back with Champ set.
            if (!Table.Teams(champ).SelectByTeams(team).Any())
                Table.Value(cs => cs.ChampId, champ.Id).Value(cs => cs.TeamId, team.Id).Insert();
            return Table.Teams(champ).SelectByTeams(team).Fill(champ).FirstOrDefault();
        }

        public bool DelTeam(ChampTeam champTeam)
        {
            int cnt = Table.Count(cr => cr.ChampId == champTeam.ChampId && cr.TeamId == champTeam.TeamId);
            // Returns false when no row matches both keys; the delete runs only after a nonzero
            // count.
            return (cnt != 0) && (Table.Where(cr => cr.ChampId == champTeam.ChampId && cr.TeamId == champTeam.TeamId).Delete() > 0);
        }
    }
}
