/*
 * Adds extension methods on CarclassRacer that hand saving and adding to the shared
 * CarclassRacerManager instance; Save ends in the manager's Update, which passes straight to the
 * base update.
 */
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    public static class CarclassRacerHelper
    {
        public static void Save(this CarclassRacer obj)
        {
            CarclassRacerManager.Instance.Update(obj);
        }

        public static void Add(this CarclassRacer obj, Championship champ)
        {
            CarclassRacerManager.Instance.Add(obj, champ);
        }
    }
}
