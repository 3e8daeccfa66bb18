/*
 * Reads and rewrites the final standings of a competition for each classification (netting).
 * GetResult filters by competition and netting, orders by ResultPosition and attaches each row's
 * racer. FixResult first deletes every stored result of the competition. Then, for each netting in
 * the competition's schema, it numbers the qualifying racers from 1 in the order they come in
 * compRacers and inserts one row per racer.
 */
using System.Collections.Generic;
using System.Linq;

using BLToolkit.Data.Linq;

using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    internal static class RacerResultManagerExtended
    {
        public static IQueryable<RacerResult> SelectByComp(this IQueryable<RacerResult> table,
            Competition comp)
        {
            return from qr in table where qr.CompId == comp.Id select qr;
        }

        public static IQueryable<RacerResult> SelectByNetting(this IQueryable<RacerResult> table,
            INetting netting)
        {
            return from qr in table where qr.NettingId == netting.Id select qr;
        }
        public static IQueryable<RacerResult> Fill(this IQueryable<RacerResult> table)
        {
            // Each row is passed through Set together with its Racer association, so returned
            // results carry the racer without a second query.
            return from qr in table select qr.Set(qr.Racer);
        }
    }
    public class RacerResultManager : AnyBaseManager<RacerResultManager, RacerResult>
    {
        public List<RacerResult> GetResult(Competition comp, INetting netting)
        {
            var q = Table.SelectByComp(comp).SelectByNetting(netting).OrderBy(rr => rr.ResultPosition);
            return q.Fill().ToList();
        }
        public void FixResult(Competition comp, IEnumerable<CompRacer> compRacers)
        {
            var q = Table.SelectByComp(comp);
            // The delete runs at once, before any insert, and no transaction is opened here.
            q.Delete();

            foreach (var netting in comp.Schema.Nettings)
            {
                // The counter restarts for each netting, so a racer who qualifies in two nettings
                // gets a position in each. For example, if only the first and third racers
                // qualify, they get positions 1 and 2.
                int count = 0;
                foreach (var cr in compRacers)
                    if (comp.Schema.IsNetting(cr, netting))
                    {
                        var rr = this.CreateInstance();
                        
                        rr.CompId = cr.CompId;
                        rr.RacerId = cr.RacerId;
                        rr.NettingId = netting.Id;
                        rr.ResultPosition = ++count;
                        Insert(rr);
                    }
            }
        }
    }
}
