/*
 * Lets a RacerResult save itself through the manager singleton's Update, returning that call's
 * result.
 */
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    public static class RacerResultHelper
    {
        public static int Save(this RacerResult racer)
        {
            return RacerResultManager.Instance.Update(racer);
        }
    }
}
