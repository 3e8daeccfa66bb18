/*
 * Maps a netting with a description column to CM1NETTINGS. New instances come from
 * NettingManager's factory and are stored by an Insert extension method.
 */
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using BLToolkit.Data.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
  [MapField("NET_ID", "Id")]
  [TableName("CM1NETTINGS")]
	public abstract class Netting : Entity
	{
    [MapField("NET_DESC")]
    public abstract string Desc { get; set; }

    public static Netting New()
    {
      return NettingManager.Instance.CreateInstance();
    }
	}
	
	public static class NettingHelper
	{
    /// <summary>
    /// Returns Insert's result but does not assign it to obj.Id.
    /// </summary>
    public static int Create(this Netting obj)
    { return NettingManager.Instance.Insert(obj); }
	}
}
