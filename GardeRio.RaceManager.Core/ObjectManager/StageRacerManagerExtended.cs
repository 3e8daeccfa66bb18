/*
 * Query filters over stage racer rows. One selects the racers of a competition stage and another
 * narrows them to a single item of that stage. The Fill variants project each row through Set,
 * attaching racer and competition racer data and, in the second variant, the item's race part and
 * time.
 */
using System.Linq;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    internal static class StageRacerManagerExtended
    {
        public static IQueryable<StageRacer> Racers(
            this IQueryable<StageRacer> table,
            CompStage compStage)
        {
            return table.Where(qr => qr.CompId == compStage.CompId && qr.Stage == compStage.Stage);
        }

        public static IQueryable<StageRacer> Racers(
            this IQueryable<StageRacer> table,
            StageItem stageItem)
        {
            return table.Where(qr => qr.CompId == stageItem.CompId && qr.Stage == stageItem.Stage && qr.Item == stageItem.Item);
        }

        public static IQueryable<StageRacer> Fill(this IQueryable<StageRacer> table)
        {
            return table.Select(sr => sr.Set(sr.Racer, sr.CompRacer));
        }

        public static IQueryable<StageRacer> Fill(
            this IQueryable<StageRacer> table,
            StageItem stageItem)
        {
            // Set is chained, so it must return the stage racer for the second call to apply the
            // item's race part and time.
            return table.Select(sr => sr.Set(sr.Racer, sr.CompRacer).Set(stageItem.RacePart, stageItem.RaceTime));
        }
    }
}
