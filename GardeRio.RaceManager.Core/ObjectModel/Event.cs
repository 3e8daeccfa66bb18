/*
 * Maps an event row with description, type, status and remarks, and lists events by status through
 * EventManager's table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLToolkit.Data.Linq;
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
	[TableName("CM1EVENTS")]
	[MapField("EVT_ID", "Id")]
	public abstract class Event : Entity
	{
		#region Fields
		// Descriptive name for the event.
		[MapField("EVT_DESC")]
		public abstract string Desc { get; set; }

		[MapField("EVT_TYPE")]
		public abstract EventType Type { get; set; }

		[MapField("EVT_STATUS")]
		public abstract EventStatus Status { get; set; }

		// Any remarks about the event.
		[MapField("EVT_COMMENT")]
		public abstract string Comment { get; set; }
		#endregion

		#region Getter-selectors
		/// <summary>
		/// Getting events with status = active.
		/// </summary>
		/// <returns>List of events</returns>
		public static List<Event> SelectActive()
		{
			// The filter runs in the query and ToList fetches the matching events at once, so the
			// returned list does not follow later table changes.
			return BaseManager<EventManager, Event>.Table.SelectByStatus(EventStatus.Незавершено).ToList();
		} 
		#endregion
	}
}
