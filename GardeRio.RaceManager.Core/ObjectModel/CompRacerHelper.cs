/*
 * Adds a Save extension that writes a CompRacer back through CompRacerManager's Update and returns
 * its result.
 */
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectLogic;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    public static class CompRacerHelper
    {
        public static int Save(this CompRacer racer)
        {
            return AnyBaseManager<CompRacerManager, CompRacer>.Instance.Update(racer);
        }
    }
}
