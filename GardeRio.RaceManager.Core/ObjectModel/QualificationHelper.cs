/*
 * Extension methods that let a qualification save itself and fetch its racers by calling the
 * managers' singletons. Create, Save and GetNextRacer are forwarded to QualificationManager or
 * QualRacerManager, as are the start-line and result lists and adding a racer.
 */
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using BLToolkit.Data.Linq;
using System.Collections.Generic;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
	public static class QualificationHelper
	{
    /// <summary>
    /// The value Insert returns is written into obj.Id and also returned. NettingHelper.Create and
    /// EventHelper.Create leave Id untouched.
    /// </summary>
    public static int Create(this Qualification obj)
    { return obj.Id = QualificationManager.Instance.Insert(obj); }
    public static int Save(this Qualification obj)
    { return QualificationManager.Instance.Update(obj); }

    public static List<QualRacer> GetStartLines(this Qualification obj)
    {
      return QualRacerManager.Instance.GetStartLines(obj);
    }
    public static List<QualRacer> GetResults(this Qualification obj)
    {
      return QualRacerManager.Instance.GetResults(obj);
    }
    public static QualRacer GetNextRacer(this Qualification obj)
    {
      return QualRacerManager.Instance.GetNextRacer(obj);
    }
    /// <summary>
    /// The starting value is passed unchanged to SetRacerForQual.
    /// </summary>
    public static void AddRacer(this Qualification qual, Racer racer, int starting)
    {
      QualRacerManager.Instance.SetRacerForQual(qual, racer, starting);
    }
 
  }	
}
