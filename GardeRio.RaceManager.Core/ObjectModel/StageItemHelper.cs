/*
 * Extension methods that let a heat save itself, list its racers, rank them and add or remove a
 * racer. Each method delegates to the matching manager singleton.
 */
using System.Collections.Generic;
using System.Linq;

using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    public static class StageItemHelper
    {
        public static void Save(this StageItem obj)
        {
            StageItemManager.Instance.Update(obj);
        }

        public static List<StageRacer> GetRacers(this StageItem stageItem)
        {
            return StageRacerManager.Instance.GetRacers(stageItem);
        }

        public static IOrderedEnumerable<StageRacer> SetPositions(this StageItem stageItem, IList<StageRacer> racers)
        {
            // Ranks the racers using the heat's own RaceTime and RacePart.
            return LapManager.Instance.SetPositions(stageItem, racers, stageItem.RaceTime, stageItem.RacePart);
        }

        /// <summary>
        /// A null startTrack appends the racer after the highest track. Failures are rolled back
        /// inside the manager and rethrown to the caller.
        /// </summary>
        public static void AddRacer(this StageItem stageItem, StageRacer stageRacer, int? startTrack = null)
        {
            StageItemManager.Instance.AddRacer(stageItem, stageRacer, startTrack);
        }

        public static void DelRacer(this StageItem stageItem, StageRacer stageRacer)
        {
            StageItemManager.Instance.DelRacer(stageItem, stageRacer);
        }
    }
}
