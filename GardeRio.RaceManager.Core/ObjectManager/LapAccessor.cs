/*
 * SQL queries over CM1LAPS, each limited to laps recorded no later than a race moment. A lap
 * qualifies when its part is lower than racePart, or when the part is equal and its time is at or
 * before raceTime. The per-racer methods return the best, second-best or latest lap time, or the
 * lap count. The two stage-wide queries return racer ids in ranking order, which LapManager
 * converts to positions.
 */
using BLToolkit.DataAccess;
using BLToolkit.Data.Linq;
using System;
using System.Collections.Generic;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;


namespace GardeRio.RaceManager.Core.ObjectManager
{
  public abstract class LapAccessor: DataAccessor
  {
    /// <summary>
    /// DataAccessor.CreateInstance generates the implementation of each abstract method from its
    /// SqlQuery text, once, in the static initializer.
    /// </summary>
    public static LapAccessor Instance = CreateInstance<LapAccessor>();

    [SqlQuery(@"SELECT l.LAP_TIME FROM CM1LAPS l WHERE l.LAP_COMP = @compId AND l.LAP_STAGE = @stage AND l.LAP_RACER = @racerId AND (l.LAP_RACEPART < @racePart OR l.LAP_RACEPART = @racePart AND l.LAP_RACETIME <= @raceTime) ORDER BY l.LAP_TIME LIMIT 1")]
    public abstract TimeSpan? GetBestTime(int compId, Stage stage, int racerId, int racePart, TimeSpan raceTime);
    /// <summary>
    /// OFFSET 1 skips the fastest lap, giving the second-fastest lap within the moment.
    /// </summary>
    [SqlQuery(@"SELECT l.LAP_TIME FROM CM1LAPS l WHERE l.LAP_COMP = @compId AND l.LAP_STAGE = @stage AND l.LAP_RACER = @racerId AND (l.LAP_RACEPART < @racePart OR l.LAP_RACEPART = @racePart AND l.LAP_RACETIME <= @raceTime) ORDER BY l.LAP_TIME LIMIT 1 OFFSET 1")]
    public abstract TimeSpan? GetSecondTime(int compId, Stage stage, int racerId, int racePart, TimeSpan raceTime);
    /// <summary>
    /// Orders by part and then time, both descending, so this is the most recent lap in range
    /// rather than the fastest.
    /// </summary>
    [SqlQuery(@"SELECT l.LAP_TIME FROM CM1LAPS l WHERE l.LAP_COMP = @compId AND l.LAP_STAGE = @stage AND l.LAP_RACER = @racerId AND (l.LAP_RACEPART < @racePart OR l.LAP_RACEPART = @racePart AND l.LAP_RACETIME <= @raceTime) ORDER BY l.LAP_RACEPART DESC, l.LAP_RACETIME DESC LIMIT 1")]
    public abstract TimeSpan? GetLastTime(int compId, Stage stage, int racerId, int racePart, TimeSpan raceTime);
    [SqlQuery(@"SELECT COUNT(*) FROM CM1LAPS l WHERE l.LAP_COMP = @compId AND l.LAP_STAGE = @stage AND l.LAP_RACER = @racerId AND (l.LAP_RACEPART < @racePart OR l.LAP_RACEPART = @racePart AND l.LAP_RACETIME <= @raceTime)")]
    public abstract int GetNumLaps(int compId, Stage stage, int racerId, int racePart, TimeSpan raceTime);

    /// <summary>
    /// Groups to one row per racer of the stage. Racers are ordered by best lap ascending, and a
    /// tie on best lap is broken by second-best lap. For example, A with 30.1 and 30.5 and B with
    /// 30.1 and 30.3 rank B before A. A racer whose laps are all after the moment still gets a row,
    /// with NULL sort keys.
    /// </summary>
    [SqlQuery(@"
SELECT l.LAP_RACER FROM CM1LAPS l
WHERE l.LAP_COMP = @compId AND l.LAP_STAGE = @stage
GROUP BY l.LAP_COMP, l.LAP_STAGE, l.LAP_RACER
ORDER BY
(SELECT t.LAP_TIME FROM CM1LAPS t WHERE l.LAP_COMP = t.LAP_COMP AND l.LAP_STAGE = t.LAP_STAGE AND l.LAP_RACER = t.LAP_RACER AND (t.LAP_RACEPART < @racePart OR (t.LAP_RACEPART = @racePart AND t.LAP_RACETIME <= @raceTime)) ORDER BY t.LAP_TIME LIMIT 1),
(SELECT t.LAP_TIME FROM CM1LAPS t WHERE l.LAP_COMP = t.LAP_COMP AND l.LAP_STAGE = t.LAP_STAGE AND l.LAP_RACER = t.LAP_RACER AND (t.LAP_RACEPART < @racePart OR (t.LAP_RACEPART = @racePart AND t.LAP_RACETIME <= @raceTime)) ORDER BY t.LAP_TIME LIMIT 1 OFFSET 1)
        ")]
    public abstract List<int> GetPositionForTime(int compId, Stage stage, int racePart, TimeSpan raceTime);

    /// <summary>
    /// The primary key is the in-range lap count plus the largest RLP_DEC minus RLP_FINE from
    /// CM1RESULTLAPS, with coalesce making it 0 when no row exists, sorted descending. For example,
    /// 12 laps with adjustment -1 scores 11 and ranks below 12 laps with no adjustment. Ties are
    /// ordered ascending by the largest text made by joining part and time, so the earlier finish
    /// wins.
    /// </summary>
    [SqlQuery(@"
SELECT l.LAP_RACER FROM CM1LAPS l
WHERE l.LAP_COMP = @compId AND l.LAP_STAGE = @stage
GROUP BY l.LAP_COMP, l.LAP_STAGE, l.LAP_RACER
ORDER BY
(
  (SELECT COUNT(*) FROM CM1LAPS t WHERE l.LAP_COMP = t.LAP_COMP AND l.LAP_STAGE = t.LAP_STAGE AND l.LAP_RACER = t.LAP_RACER AND (t.LAP_RACEPART < @racePart OR (t.LAP_RACEPART = @racePart AND t.LAP_RACETIME <= @raceTime))) +
  (SELECT coalesce(MAX(t.RLP_DEC - t.RLP_FINE), 0) FROM CM1RESULTLAPS t WHERE l.LAP_COMP = t.RLP_COMP AND l.LAP_STAGE = t.RLP_STAGE AND l.LAP_RACER = t.RLP_RACER)
) DESC,
(SELECT MAX(CAST(t.LAP_RACEPART as character varying(30)) || CAST(t.LAP_RACETIME as character varying(30))) FROM CM1LAPS t WHERE l.LAP_COMP = t.LAP_COMP AND l.LAP_STAGE = t.LAP_STAGE AND l.LAP_RACER = t.LAP_RACER AND (t.LAP_RACEPART < @racePart OR (t.LAP_RACEPART = @racePart AND t.LAP_RACETIME <= @raceTime)))
        ")]
    public abstract List<int> GetPositionForLaps(int compId, Stage stage, int racePart, TimeSpan raceTime);
   
  }
}
