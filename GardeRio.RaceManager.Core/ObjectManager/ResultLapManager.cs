/*
 * Stores one lap result per racer per competition stage. The extension filters select rows by
 * competition and stage, or also by racer, and the manager uses the racer filter both to write and
 * to read. When results are written only through SetResultLap, at most one row exists per racer
 * and stage.
 */
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    internal static class ResultLapExtended
    {
        public static IQueryable<ResultLap> SelectByStage(this IQueryable<ResultLap> table, CompStage compStage)
        {
            return table.Where(l => l.CompId == compStage.CompId && l.Stage == compStage.Stage);
        }

        public static IQueryable<ResultLap> SelectByStageRacer(this IQueryable<ResultLap> table, StageRacer stageRacer)
        {
            return
                table.Where(
                    l => l.CompId == stageRacer.CompId && l.Stage == stageRacer.Stage && l.RacerId == stageRacer.RacerId);
        }
    }

    internal class ResultLapManager:AnyBaseManager<ResultLapManager, ResultLap>
    {

        public bool SetResultLap(StageRacer stageRacer, decimal dec, int fine)
        {
            // Deleting first replaces any earlier result; without it repeated calls would leave
            // several rows and SelectByRacer would return just one of them.
            Table.SelectByStageRacer(stageRacer).Delete();
            var res = CreateInstance();
            res.CompId = stageRacer.CompId;
            res.Stage = stageRacer.Stage;
            res.RacerId = stageRacer.RacerId;
            res.Dec = dec;
            res.Fine = fine;
            Insert(res);
            return true;
        }

        public ResultLap SelectByRacer(StageRacer stageRacer)
        {
            // Returns null when nothing has been recorded for this racer and stage.
            return Table.SelectByStageRacer(stageRacer).FirstOrDefault();
        }
    }
}
