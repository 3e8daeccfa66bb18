/*
 * Adds LINQ filters over qualifications by status and by competition id. The manager combines
 * these filters to list the active qualifications and to find the latest qualification of a
 * competition.
 */
using System.Collections.Generic;
using System.Linq;
using BLToolkit.DataAccess;
using BLToolkit.Data.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;
using BLToolkit.Mapping;

namespace GardeRio.RaceManager.Core.ObjectManager
{
	internal static class QualificationManagerExtended
	{
		public static IQueryable<Qualification> SelectByStatus(this IQueryable<Qualification> table, QualStatus status)
		{
			return table.Where(e => e.Status == status);
		}
		public static IQueryable<Qualification> GetFromComp(this IQueryable<Qualification> table, Competition comp)
		{
			return table.Where(e => e.CompId == comp.Id);
		}
    
#region Extended

		#endregion
	}

	public class QualificationManager: BaseManager<QualificationManager, Qualification>
	{
		public List<Qualification> SelectActive()
		{
			// Only QualStatus.Создан counts as active here. ToList runs the query at once.
			return Table.SelectByStatus(QualStatus.Создан).ToList<Qualification>();
		}

    /// <summary>
    /// Returns Insert's result without storing it in obj.Id, unlike QualificationHelper.Create.
    /// </summary>
    public int Create(Qualification obj)
    {
			return Insert(obj);
		}
    public Qualification GetFromComp(Competition comp)
    {
      // Sorting by Id descending before the competition filter makes FirstOrDefault return the
      // highest Id. For example, ids 3 and 7 in one competition give 7, and a competition with
      // none gives null.
      return Table.OrderByDescending(q => q.Id).GetFromComp(comp).FirstOrDefault<Qualification>();
    }
	}
}
