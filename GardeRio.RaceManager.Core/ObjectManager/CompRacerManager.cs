/*
 * Keeps the link between racers and competitions: it registers a racer once, removes the link,
 * lists linked and approved racers, and runs two multi-step operations. Queries go through Table
 * with the Racers and Approve filters. StartComp seeds a stage from the approved racers, and
 * ResultComp passes approved finishers to RacerResultManager. Both run on the shared GlobalContext
 * DbManager transaction, which is rolled back and the exception rethrown on any failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLToolkit.Data.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectLogic;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    public class CompRacerManager : AnyBaseManager<CompRacerManager, CompRacer>
    {
        /// <summary>
        /// Inserts only when no row for this competition and racer exists, with status
        /// Зарегистрирован. It returns the row read back from the table, or null if the racer was
        /// already registered or the insert affected no rows.
        /// </summary>
        public CompRacer SetRacerForComp(Competition comp, Racer racer, INetting netting)
        {
            int cnt = Table.Count(cr => cr.CompId == comp.Id && cr.RacerId == racer.Id);
            if (cnt == 0)
                if (Table.Value(cr => cr.CompId, comp.Id)
                    .Value(cr => cr.RacerId, racer.Id)
                    .Value(cr => cr.NettingId, netting.Id)
                    .Value(cr => cr.Status, CompRacerStatus.Зарегистрирован).Insert() > 0)
                {
                    return Table.Where(cr => cr.CompId == comp.Id && cr.RacerId == racer.Id).Fill().FirstOrDefault();
                }
            return null;
        }

        public bool DelRacer(Competition comp, Racer racer)
        {
            int cnt = Table.Count(cr => cr.CompId == comp.Id && cr.RacerId == racer.Id);
            // Returns false without deleting when no link exists; the && skips the delete in that
            // case.
            return (cnt != 0) && (Table.Where(cr => cr.CompId == comp.Id && cr.RacerId == racer.Id).Delete() > 0);
        }

        public List<CompRacer> GetRacers(Competition comp)
        {
            return Table.Racers(comp).Fill().ToList();
        }

        public List<CompRacer> GetApproveRacers(Competition comp)
        {
            // Highest rating comes first, so racers rated 90, 75 and 60 are returned in that
            // order.
            return Table.Racers(comp).Approve().OrderByDescending(cr => cr.Racer.Rating).Fill().ToList();
        }

        public void StartComp(Competition comp, CompStage registrStage)
        {
            try
            {
                GlobalContext.Instance.DbManager.BeginTransaction();
                // The racers are read inside the transaction, so if FillStage throws, any stage
                // rows it already wrote are rolled back.
                List<Racer> racers = Table.Racers(comp).Approve().Select(cr => cr.Racer).ToList();
                StageRacerManager.Instance.FillStage(registrStage, racers);
                GlobalContext.Instance.DbManager.CommitTransaction();
            }
            catch (Exception)
            {
                GlobalContext.Instance.DbManager.RollbackTransaction();
                throw;
            }
        }

        public void ResultComp(Competition comp, CompStage resultStage)
        {
            try
            {
                GlobalContext.Instance.DbManager.BeginTransaction();
                List<CompRacer> lstRacer = new List<CompRacer>();
                // The key is RacerId, so a duplicate RacerId makes ToDictionary throw and the
                // whole transaction rolls back. For example, with approved racers 3, 7 and 9 and
                // stage racers 7, 2 and 3, lstRacer becomes [7, 3]: stage order is kept and
                // unapproved racer 2 is skipped.
                Dictionary<int, CompRacer> approvers = Table.Racers(comp).Approve().ToDictionary(cr => cr.RacerId);
                foreach (StageRacer stageRacer in resultStage.GetRacers())
                {
                    if (approvers.ContainsKey(stageRacer.RacerId))
                        lstRacer.Add(approvers[stageRacer.RacerId]);
                }
                RacerResultManager.Instance.FixResult(comp, lstRacer);
                GlobalContext.Instance.DbManager.CommitTransaction();
            }
            catch (Exception)
            {
                GlobalContext.Instance.DbManager.RollbackTransaction();
                throw;
            }
        }
    }
}
