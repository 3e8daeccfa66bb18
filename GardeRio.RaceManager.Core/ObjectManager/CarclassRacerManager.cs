/*
 * Manages which car classes each championship racer is entered in, one row per championship, racer
 * and class. The extension filters pick rows by class, by racer, or by the team chosen for the
 * racer in a netting, and the manager builds add, delete, list and netting lookups on them. Only
 * rows returned from AddCarclass and Carclasses get AutoSave set.
 */
using System.Collections.Generic;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
	static class CarclassRacerManagerExtended
	{
		public static IQueryable<CarclassRacer> Racers(this IQueryable<CarclassRacer> table, ChampCarclass champCarclass)
		{
			return table.Where(qr => qr.ChampId == champCarclass.ChampId && qr.CarclassId == champCarclass.CarclassId);
		}
		public static IQueryable<CarclassRacer> Carclasses(this IQueryable<CarclassRacer> table, ChampRacer champRacer)
		{
			return table.Where(qr => qr.ChampId == champRacer.ChampId && qr.RacerId == champRacer.RacerId);
		}
		public static IQueryable<CarclassRacer> ForTeam(this IQueryable<CarclassRacer> table, ChampTeam champTeam, INetting netting)
		{
			// The team is the one chosen for the racer in this netting's class protocols
			// (NettingRacer.TeamId), so a racer may race for another team in another netting.
			var racerIds = NettingRacerManager.Table.SelectByNetting(netting.Id).Where(nr => nr.ChampId == champTeam.ChampId && nr.TeamId == champTeam.TeamId).Select(nr => nr.RacerId).ToList();
			return table.Where(qr => qr.ChampId == champTeam.ChampId && racerIds.Contains(qr.RacerId));
		}
	}

    public partial class CarclassRacerManager:AnyBaseManager<CarclassRacerManager, CarclassRacer>
    {
        #region override functions
        public void Update(CarclassRacer carclassRacer)
        {
            base.Update(carclassRacer);
        }
        #endregion

        #region specif
        public CarclassRacer AddCarclass(ChampRacer champRacer, Carclass carclass)
        {
            var carclassRacer = CreateInstance();
            carclassRacer.ChampId = champRacer.ChampId;
            carclassRacer.RacerId = champRacer.RacerId;
            carclassRacer.CarclassId = carclass.Id;
            Insert(carclassRacer);
            carclassRacer.AutoSave = true;
            return carclassRacer;
        }

        public void DelCarclass(ChampRacer champRacer, CarclassRacer carclass)
        {
            // Only CarclassId is taken from the passed row; every row for that racer and class in
            // the championship is deleted.
            Table.Carclasses(champRacer).Where(c=>c.CarclassId==carclass.CarclassId).Delete();;
        }

        public List<CarclassRacer> Carclasses(ChampRacer champRacer)
        {
            // ToList loads the rows first, so AutoSave is set on objects in memory rather than
            // inside the database query.
            return Table.Carclasses(champRacer).ToList().Select(c =>
                                                                    {
                                                                        c.AutoSave = true;
                                                                        return c;
                                                                    }).ToList();
        }

        public List<CarclassRacer> TeamRacers(ChampTeam champTeam, INetting netting)
        {
            // Rows whose TeamNettingId is null never match here, even though GetNettings falls
            // back to the racer's NettingId for them.
            return Table
                .ForTeam(champTeam, netting)
                .Where(cr=>cr.TeamNettingId==netting.Id)
                .Select(cr => cr.Set(cr.Racer)).ToList();
        }

        public Dictionary<Carclass, int?> GetNettings(ChampRacer champRacer)
        {
            var ret = new Dictionary<Carclass, int?>();
            // ToDictionary needs at most one row per car class for this racer; a duplicate
            // CarclassId throws ArgumentException.
            var crs = Table.Carclasses(champRacer).ToList().ToDictionary(cr => cr.CarclassId, cr => cr);
            // Every class of the championship gets a key: null when the racer has no row for it,
            // otherwise the row's TeamNettingId or, when that is null, the racer's NettingId; a
            // row with TeamNettingId null and racer NettingId 7 yields 7.
            foreach (var carclass in champRacer.Champ.Carclasses)
            {
                if (crs.ContainsKey(carclass.Id))
                {
                    ret[carclass] = crs[carclass.Id].TeamNettingId ?? champRacer.NettingId;
                } else
                {
                    ret[carclass] = null;
                }
            }
            return ret;
        }

        public List<CarclassRacer> GetFromChampCarclass(ChampCarclass champCarclass)
        {
            return Table.Racers(champCarclass).Select(cr => cr.Set(cr.Racer).Set(cr.ChampRacer)).ToList();
        }

        #endregion
    }
}
