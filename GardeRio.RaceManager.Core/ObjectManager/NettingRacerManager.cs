/*
 * Reads and writes the rows that tie a racer in a championship to a netting and to the team chosen
 * there. The query filters are extension methods on the NettingRacer table, and the manager
 * combines them to find or create one row and to list all of a racer's rows.
 */
using System.Collections.Generic;
using System.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    internal static class NettingRacerManagerExtended
    {
        public static IQueryable<NettingRacer> SelectByChampRacer(this IQueryable<NettingRacer> table, ChampRacer champRacer)
        {
            return table.Where(qr => qr.ChampId == champRacer.ChampId && qr.RacerId == champRacer.RacerId);
        }

        public static IQueryable<NettingRacer> SelectByNetting(this IQueryable<NettingRacer> table, int nettingId)
        {
            return table.Where(qr => qr.NettingId == nettingId);
        }
    }

    public class NettingRacerManager : AnyBaseManager<NettingRacerManager, NettingRacer>
    {
        public void Update(NettingRacer nettingRacer)
        {
            base.Update(nettingRacer);
        }

        public NettingRacer AddNettingRacer(ChampRacer champRacer, INetting netting)
        {
            // Looks up the row by the full key of champ, racer and netting, and inserts one only
            // when none exists, so repeated calls return the same row instead of inserting a
            // duplicate key.
            NettingRacer nettingRacer = Table.SelectByChampRacer(champRacer).SelectByNetting(netting.Id).FirstOrDefault();
            if (nettingRacer == null)
            {
                nettingRacer = CreateInstance();
                nettingRacer.ChampId = champRacer.ChampId;
                nettingRacer.RacerId = champRacer.RacerId;
                nettingRacer.NettingId = netting.Id;
                Insert(nettingRacer);
            }

            return nettingRacer;
        }

        public List<NettingRacer> GetTeamsByRacer(ChampRacer champRacer)
        {
            // Every row found gets the given ChampRacer attached through Set.
            return Table.SelectByChampRacer(champRacer).Select(n => n.Set(champRacer)).ToList();
        }
    }
}
