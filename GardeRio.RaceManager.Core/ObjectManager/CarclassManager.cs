/*
 * Saves and looks up car classes: an Id of 0 marks a new class, which is inserted and given the
 * returned Id, while others are updated.
 */
using System.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;
using BLToolkit.Data.Linq;

namespace GardeRio.RaceManager.Core.ObjectManager
{
	public class CarclassManager : BaseManager<CarclassManager, Carclass>
	{
		public int Save(Carclass obj)
		{
			if (obj.Id == 0)
			{
				obj.Id = Insert(obj);
			}
			else
			{
				Update(obj);
			}
			return obj.Id;
		}

		public int Create(Carclass obj)
		{
			return Insert(obj);
		}


		public Carclass GetByCode(string code)
		{
			return Table.Where(cc => cc.Code == code).FirstOrDefault();
		}
	}
}
