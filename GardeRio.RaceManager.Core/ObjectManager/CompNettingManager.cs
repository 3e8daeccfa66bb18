/*
 * Links competitions to nettings via CompNetting rows: internal extensions filter by competition
 * or netting id, and the manager composes them to list a competition's links and to add a link
 * only if it is missing.
 */
using System.Collections.Generic;
using System.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;
using BLToolkit.Data.Linq;
using BLToolkit.Mapping;

namespace GardeRio.RaceManager.Core.ObjectManager
{
	internal static class CompNettingManagerExtended
	{
		public static IQueryable<CompNetting> SelectByNetting(this IQueryable<CompNetting> table, INetting netting)
		{
			return table.Where((e) => (e.NettingId == netting.Id));
		}

		public static IQueryable<CompNetting> GetFromComp(this IQueryable<CompNetting> table, Competition comp)
		{
			return table.Where((e) => (e.CompId == comp.Id));
		}
	}

	public class CompNettingManager : AnyBaseManager<CompNettingManager, CompNetting>
	{
		public List<CompNetting> GetFromComp(Competition comp)
		{
			// An unsaved competition (Id 0) gets an empty list with no query.
			if (comp.Id == 0)
			{
				return new List<CompNetting>();
			}
			return AnyBaseManager<CompNettingManager, CompNetting>.Table.OrderBy(p => p.NettingId).GetFromComp(comp).ToList();
		}

		public CompNetting AddNettingToComp(Competition comp, INetting netting)
		{
			// Inserts only when this pair is absent, so repeated calls add no duplicate; the read
			// below then returns the existing or the new row.
			if (!AnyBaseManager<CompNettingManager, CompNetting>.Table.GetFromComp(comp).SelectByNetting(netting).Any())
			{
				AnyBaseManager<CompNettingManager, CompNetting>.Table
				.Value(cs => cs.CompId, comp.Id)
				.Value(cs => cs.NettingId, netting.Id)
				.Insert();
			}
			return AnyBaseManager<CompNettingManager, CompNetting>.Table.SelectByNetting(netting).GetFromComp(comp).FirstOrDefault();
		}
	}
}
