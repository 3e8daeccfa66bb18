/*
 * Filters events by status and inserts them. SelectActive treats only EventStatus.Незавершено as
 * active and materialises the query with ToList.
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
	internal static class EventManagerExtended
	{
		public static IQueryable<Event> SelectByStatus(this IQueryable<Event> table, EventStatus status)
		{
			return table.Where(e => e.Status == status);
		}
    
#region Extended

		#endregion
	}

	public class EventManager: BaseManager<EventManager, Event>
	{
		public List<Event> SelectActive()
		{
			return Table.SelectByStatus(EventStatus.Незавершено).ToList<Event>();
		}

    /// <summary>
    /// Returns Insert's result without storing it in evnt.Id.
    /// </summary>
    public int Create(Event evnt)
    {
			return Insert(evnt);
		}
    
#region Extended

		#endregion
	}
}
