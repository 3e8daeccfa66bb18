/*
 * Provides an internal query filter over competitions that drops those with status Отменен or
 * Завершен and keeps every other status.
 */
using System.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;
using BLToolkit.Data.Linq;
using BLToolkit.Mapping;

namespace GardeRio.RaceManager.Core.ObjectManager
{
	internal static class CompetitionManagerExtended
	{
		public static IQueryable<Competition> SelectActive(this IQueryable<Competition> table)
		{
			return table.Where((e) => (e.Status != CompStatus.Отменен
									&& e.Status != CompStatus.Завершен));
		}
	}
}
