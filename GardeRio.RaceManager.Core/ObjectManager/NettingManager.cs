/*
 * Manager for nettings whose Create simply forwards to the base Insert and returns its result.
 */
using BLToolkit.DataAccess;
using BLToolkit.Data.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;
using BLToolkit.Mapping;

namespace GardeRio.RaceManager.Core.ObjectManager
{
	public class NettingManager: BaseManager<NettingManager, Netting>
	{
    public int Create(Netting obj)
    {
			return Insert(obj);
		}
    
#region Extended

		#endregion
	}
}
