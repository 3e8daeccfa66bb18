/*
 * Reads and adds links between championships and car classes. Composable query filters are chained
 * over the table, and the results are returned as lists.
 */
using System.Collections.Generic;
using System.Linq;

using BLToolkit.Data.Linq;
using BLToolkit.EditableObjects;

using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
	internal static class ChampCarclassManagerExtended
	{
		public static IQueryable<ChampCarclass> Carclasses(this IQueryable<ChampCarclass> table, Championship champ)
		{
			return table.Where(qr => qr.ChampId== champ.Id);
		}

		public static IQueryable<ChampCarclass> SelectByCarclass(
							this IQueryable<ChampCarclass> table, Carclass carclass)
		{
			return table.Where(e => e.CarclassId == carclass.Id);
		}

		public static IQueryable<ChampCarclass> Fill(this IQueryable<ChampCarclass> table)
		{
			// Calls Set inside the projection, so each returned row has its Carclass association
			// filled.
			return table.Select(qr => qr.Set(qr.Carclass));
		}
	}

	public class ChampCarclassManager : Core.AnyBaseManager<ChampCarclassManager, ChampCarclass>
	{
		public List<ChampCarclass> GetFromComp(Championship champ)
		{
			// A championship with Id 0 has not been saved, so the database is not queried.
			if (champ.Id == 0)
				return new List<ChampCarclass>();

			// Rows come back ordered by CarclassId without Fill, so their Carclass property is not
			// populated.
			return (from p in Table orderby p.CarclassId
					select p).Carclasses(champ).ToList();
		}

		public List<Carclass> GetCarclasses(Championship champ)
		{
			if (champ.Id == 0)
				return new List<Carclass>();

			return (from p in Table orderby p.CarclassId
					select p).Carclasses(champ).Select(c => c.Carclass).ToList();
		}

		public List<ChampCarclass> GetChampCarclasses(Championship champ)
		{
			// Unlike the two methods above, this runs the query even when the championship Id is
			// 0.
			return (from p in Table orderby p.CarclassId
					select p).Carclasses(champ).Fill().ToList();
		}

		public ChampCarclass AddCarclassToComp(Championship champ, Carclass carclass)
		{
			// Inserts only when the pair is missing, so repeated calls add no duplicate row.
			if (!Table.Carclasses(champ).SelectByCarclass(carclass).Any())
				Table
					.Value(cs => cs.ChampId, champ.Id)
					.Value(cs => cs.CarclassId, carclass.Id)
					.Insert();
			// Reads the row back whether it was just inserted or already present. The row is
			// returned without Fill.
			return Table.SelectByCarclass(carclass).Carclasses(champ).FirstOrDefault();
		}
	}
}
