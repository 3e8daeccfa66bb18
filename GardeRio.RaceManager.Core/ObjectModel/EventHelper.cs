/*
 * Lets an event insert itself through EventManager.Instance.Insert, returning that result without
 * writing it back to the object.
 */
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using BLToolkit.Data.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
	public static class EventHelper
	{
    public static int Create(this Event obj)
    { return EventManager.Instance.Insert(obj); }
	}
}
