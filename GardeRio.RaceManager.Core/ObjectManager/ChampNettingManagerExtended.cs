/*
 * Query filters on championship netting rows, by netting Id or by championship Id; each returns an
 * unexecuted query that callers can narrow further before running it.
 */
using System.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
	#region xExtended
	internal static class ChampNettingManagerExtended
	{
		public static System.Linq.IQueryable<ChampNetting> SelectByNetting(this System.Linq.IQueryable<ChampNetting> table, INetting netting)
		{
			return table.Where(e => e.NettingId == netting.Id);
		}

		public static System.Linq.IQueryable<ChampNetting> GetFromChamp(this System.Linq.IQueryable<ChampNetting> table, Championship champ)
		{
			return table.Where(e => e.ChampId == champ.Id);
		}		
	} 
	#endregion
}
