/*
 * Provides query filters on ChampTeam rows: by championship, by team, and a projection that
 * attaches the given championship object and the row's Team to each row. These filters compose on
 * ChampTeamManager's Table.
 */
using System.Linq;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    internal static class ChampTeamManagerExtended
    {
        public static IQueryable<ChampTeam> Teams(this IQueryable<ChampTeam> table, Championship champ)
        {
            return table.Where(qr => qr.ChampId == champ.Id);
        }

        public static IQueryable<ChampTeam> SelectByTeams(this IQueryable<ChampTeam> table, Team team)
        {
            return table.Where(qr => qr.TeamId == team.Id);
        }

        public static IQueryable<ChampTeam> Fill(this IQueryable<ChampTeam> table, Championship champ)
        {
            // Set assigns both references and returns the same row, so the projection hands each
            // row back with Champ filled in.
            return table.Select(qr => qr.Set(champ, qr.Team));
        }
    }
}
