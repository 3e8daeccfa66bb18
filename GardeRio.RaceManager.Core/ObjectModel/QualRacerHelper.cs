/*
 * Lets a QualRacer persist itself through the shared QualRacerManager instance.
 */
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
	public static class QualRacerHelper
	{
		public static void Save(this QualRacer obj)
		{
			QualRacerManager.Instance.Update(obj);
		}
	}
}
