/*
 * Registers racers in championships, removes them, and lists them. Rows are keyed by the
 * championship and racer Ids. Loaded rows get their championship and racer attached through Fill.
 * Deleting a racer first removes the rows that depend on the registration.
 */
using System.Collections.Generic;
using System.Linq;
using BLToolkit.Data.Linq;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    internal static class ChampRacerManagerExtended
    {
        public static IQueryable<ChampRacer> Racers(this IQueryable<ChampRacer> table, Championship champ)
        {
            return table.Where(qr => qr.ChampId == champ.Id);
        }

        public static IQueryable<ChampRacer> Approve(this IQueryable<ChampRacer> table)
        {
            return table.Where(qr => qr.Status == ChampRacerStatus.Верифицирован);
        }

        /// <summary>
        /// Set attaches the given championship and the racer from the association to each loaded
        /// row, so callers get both without another query.
        /// </summary>
        public static IQueryable<ChampRacer> Fill(this IQueryable<ChampRacer> table, Championship champ)
        {
            return table.Select(qr => qr.Set(champ, qr.Racer));
        }
    }

    public class ChampRacerManager : AnyBaseManager<ChampRacerManager, ChampRacer>
    {
        public ChampRacer SetRacerForChamp(Championship champ, Racer racer)
        {
            // Registration happens only once per racer and championship; a second call finds count
            // 1 and returns null.
            var count = Table.Count(cr => (cr.ChampId == champ.Id) && (cr.RacerId == racer.Id));
            if (count == 0)
            {
                // New registrations start with status ChampRacerStatus.Зарегистрирован, and only
                // rows with ChampRacerStatus.Верифицирован count as approved.
                var inserted = Table.Value(cr => cr.ChampId, champ.Id).Value(cr => cr.RacerId, racer.Id).
                    Value(cr => cr.Status, ChampRacerStatus.Зарегистрирован).
                    Insert();

                // The row is read back after insert so the caller gets a ChampRacer with its
                // championship and racer filled in; null is returned if the insert reports a row
                // count of 0 or less.
                if (inserted > 0)
                {
                    return Table.Where(cr => (cr.ChampId == champ.Id) && (cr.RacerId == racer.Id)).
                        Fill(champ).FirstOrDefault();
                }
            }
            return null;
        }

        public bool DelRacer(ChampRacer champRacer)
        {
            var count = Table.Count(cr => (cr.ChampId == champRacer.ChampId) && (cr.RacerId == champRacer.RacerId));
            if (count != 0)
            {
                // The racer's car class rows and netting rows go first, then the registration
                // itself, so no car class or netting row is left for a racer no longer in the
                // championship.
                CarclassRacerManager.Table.Where(cr => (cr.ChampId == champRacer.ChampId) && (cr.RacerId == champRacer.RacerId)).Delete();
                NettingRacerManagerExtended.SelectByChampRacer(NettingRacerManager.Table, champRacer).Delete();
                return Table.Where(cr => (cr.ChampId == champRacer.ChampId) && (cr.RacerId == champRacer.RacerId)).Delete() > 0;
            }
            return false;
        }

        public List<ChampRacer> GetRacers(Championship champ)
        {
            return Table.Racers(champ).Fill(champ).ToList();
        }

        public List<ChampRacer> GetApproveRacers(Championship champ)
        {
            // Approved racers come highest rating first, and ordering happens in the database
            // before Fill.
            return Table.Racers(champ).Approve().OrderByDescending(cr => cr.Racer.Rating).Fill(champ).ToList();
        }
    }
}
