/*
 * Records and removes a racer's laps within one competition stage and turns LapAccessor's ranking
 * lists into positions on StageRacer objects. AddLap first deletes every lap at or after the new
 * lap's moment, then inserts the new lap and updates the racer. DelBestLap deletes the fastest lap
 * and recomputes the result. Both position methods map a list index to a 1-based position.
 */
using BLToolkit.DataAccess;
using BLToolkit.Data.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;


namespace GardeRio.RaceManager.Core.ObjectManager
{
  internal static class LapExtended
  {

    /// <summary>
    /// Matches on both CompId and Stage, because the stage value alone is shared across
    /// competitions.
    /// </summary>
    public static IQueryable<Lap> SelectByStage(this IQueryable<Lap> table, CompStage compStage)
    {
      return table.Where(l => l.CompId == compStage.CompId && l.Stage == compStage.Stage);
    }

    public static IQueryable<Lap> SelectByRacer(this IQueryable<Lap> table, StageRacer stageRacer)
    {
      return table.Where(l => l.CompId == stageRacer.CompId && l.Stage == stageRacer.Stage && l.RacerId == stageRacer.RacerId);
    }
  }
  
	public class LapManager: BaseManager<LapManager, Lap>
	{
    public bool AddLap(StageRacer stageRacer, TimeSpan raceTime, int racePart, TimeSpan lapTime)
    {

      //удалить все круги после круга, об окончании которого добавляется информация
      Table
        .SelectByRacer(stageRacer)
        .Where(l => l.RacePart > racePart || l.RacePart == racePart && l.RaceTime >= raceTime)
        .Delete();

      Lap lap = CreateInstance();
      lap.CompId = stageRacer.CompId;
      lap.Stage = stageRacer.Stage;
      lap.RacerId = stageRacer.RacerId;
      lap.RaceTime = raceTime;
      lap.RacePart = racePart;
      lap.LapTime = lapTime;
      Insert(lap);
      // The racer is updated only after the insert, with the new lap's part and time.
      stageRacer.Set(racePart, raceTime);
      return true;
    }

    public bool DelBestLap(StageRacer stageRacer)
    {
      // With no laps, FirstOrDefault yields 0, the default of int, and that id is still passed to
      // DeleteByKey.
      int id = Table.SelectByRacer(stageRacer).OrderBy(l=>l.LapTime).Select(l=>l.Id).FirstOrDefault() ;
      int res = DeleteByKey(id);
      //пересчет позиции в финишном протоколе
      stageRacer.SetResult();
      return res > 0;
    }
    
    public IOrderedEnumerable<StageRacer> SetPositions(ICompStage compStage, IList<StageRacer> racers, TimeSpan raceTime, int racePart)
    {
      List<int> list = LapAccessor.Instance.GetPositionForLaps(compStage.CompId, compStage.Stage, racePart, raceTime);

      int i;
      foreach (StageRacer sr in racers )
      {
        // IndexOf gives -1 for a racer absent from the list, so i becomes 0 and Position becomes
        // null. For example, the list [12, 5] gives racer 5 position 2.
        i = list.IndexOf(sr.RacerId) + 1;
        sr.Position = (i > 0) ? (int?)i : null;
      }
      // The ordering is deferred but reads Positions already set by the loop. A null int? compares
      // below any value, so unranked racers come first.
      return racers.OrderBy(sr => sr.Position);
    }
    public IOrderedEnumerable<StageRacer> SetBestTime(ICompStage compStage, IList<StageRacer> racers, TimeSpan raceTime, int racePart)
    {
      List<int> list = LapAccessor.Instance.GetPositionForTime(compStage.CompId, compStage.Stage, racePart, raceTime);

      int i;
      foreach (StageRacer sr in racers)
      {
        // Same index-to-position mapping as SetPositions, but the order comes from
        // GetPositionForTime.
        i = list.IndexOf(sr.RacerId) + 1;
        sr.Position = (i > 0) ? (int?)i : null;
      }
      return racers.OrderBy(sr => sr.Position);
    }

    
#region Extended
    
		#endregion
	}
}
