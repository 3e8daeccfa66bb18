/*
 * Extension methods on ChampRacer for saving the registration and for managing its car classes and
 * netting entries. Car class calls go to CarclassRacerManager. SetNetting only assigns NettingId,
 * while GetNettingRacer reads or creates the racer's per-netting record. That record is cached in
 * the racer's Nettings dictionary.
 */
using System.Collections.Generic;
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    public static class ChampRacerHelper
    {
        /// <summary>
        /// Returns the count from the manager's Update.
        /// </summary>
        public static int Save(this ChampRacer racer)
        {
            return ChampRacerManager.Instance.Update(racer);
        }

        public static List<CarclassRacer> GetCarclasses(this ChampRacer champRacer)
        {
            return CarclassRacerManager.Instance.Carclasses(champRacer);
        }
        public static CarclassRacer AddCarclass(this ChampRacer champRacer, Carclass carclass)
        {
            return CarclassRacerManager.Instance.AddCarclass(champRacer, carclass);
        }
        public static void DelCarclass(this ChampRacer champRacer, CarclassRacer carclass)
        {
            CarclassRacerManager.Instance.DelCarclass(champRacer, carclass);
        }

        public static void SetNetting(this ChampRacer champRacer, INetting netting)
        {
            champRacer.NettingId = netting.Id;
        }
        public static void SetNetting(this ChampRacer champRacer, int nettingId)
        {
            champRacer.NettingId = nettingId;
        }

        /// <summary>
        /// Returns the cached record when Nettings already has this netting's Id. Otherwise it
        /// creates one through NettingRacerManager and caches it under the new record's NettingId,
        /// so a later call with the same netting reuses it instead of inserting again.
        /// </summary>
        public static NettingRacer GetNettingRacer(this ChampRacer champRacer, INetting netting)
        {
            if (champRacer.Nettings.ContainsKey(netting.Id))
            {
                return champRacer.Nettings[netting.Id];
            }
            else
            {
                NettingRacer nettingRacer = NettingRacerManager.Instance.AddNettingRacer(champRacer, netting);
                champRacer.Nettings[nettingRacer.NettingId] = nettingRacer;

                return nettingRacer;
            }
        }
    }
}
