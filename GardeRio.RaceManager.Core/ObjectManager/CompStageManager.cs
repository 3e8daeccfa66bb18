/*
 * Stores the stages of each competition and moves them through their statuses. A stage row is
 * added once per competition, taking its times from the stage schema. StartStage moves a Создан
 * stage to Подготовка, then fills its racers and items. ResultStage moves a Подведение stage to
 * Завершен and records the positions computed by the stage's Schema. Both run their steps in one
 * transaction on the shared GlobalContext DbManager. AddItem and DelItem change the item table and
 * the stage's cached Items collection together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLToolkit.Data.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    public class CompStageManager : AnyBaseManager<CompStageManager, CompStage>
    {        
        public List<CompStage> SelectActive()
        {
            return Table.SelectByStatus(StageStatus.Создан).ToList();
        }

        public List<CompStage> GetFromComp(Competition comp)
        {
            // An Id of 0 returns an empty list without querying the table; otherwise stages come
            // back ordered by Stage.
            return comp.Id == 0 ? new List<CompStage>() : Table.OrderBy(p => p.Stage).GetFromComp(comp).ToList();
        }

        public CompStage AddStageToComp(Competition comp, Stage stage, IStageSchema schema)
        {
            // The row is inserted only when no row exists for this competition and stage. A second
            // call returns the existing row unchanged and does not reapply the schema defaults.
            if (!Table.GetFromComp(comp).SelectByStage(stage).Any())
            {
                Table
                .Value(cs => cs.CompId, comp.Id)
                .Value(cs => cs.Stage, stage)
                .Value(cs => cs.Status, StageStatus.Создан)
                .Value(cs => cs.TrialTime, schema.DefaultTrialTime)
                .Value(cs => cs.WaitTime, schema.DefaultWaitTime)
                .Value(cs => cs.RaceTime, schema.DefaultRaceTime)
                .Insert();
            }
            return Table.SelectByStage(stage).GetFromComp(comp).FirstOrDefault();

        }

        public CompStage StartStage(Competition comp, CompStage startStage)
        {
            // Any other status, or a stage CompetitionManager does not accept as a start stage, is
            // returned as it is with nothing written.
            if (startStage.Status == StageStatus.Создан && CompetitionManager.Instance.HasStartStage(comp, startStage.Stage))
            {
                try
                {
                    // The status change, the racer fill and item generation commit or roll back
                    // together; a failure rolls back and is rethrown.
                    GlobalContext.Instance.DbManager.BeginTransaction();
                    startStage.Status = StageStatus.Подготовка;
                    startStage.Save();
                    // Racers from the earlier stages become this stage's racers, and those racers
                    // are used to generate the items, so the order is fixed.
                    var racers = CompetitionManager.Instance.FillFromStages(comp, startStage.Stage);
                    var stageRacers = StageRacerManager.Instance.FillStage(startStage, racers);
                    startStage.AutoGenerateItems(stageRacers);
                    
                    GlobalContext.Instance.DbManager.CommitTransaction();
                    return startStage;
                }
                catch (Exception)
                {
                    GlobalContext.Instance.DbManager.RollbackTransaction();
                    throw;
                }
            }
            return startStage;
        }

        public CompStage ResultStage(CompStage resultStage)
        {
            if (resultStage.Status == StageStatus.Подведение)
            {
                try
                {
                    GlobalContext.Instance.DbManager.BeginTransaction();
                    resultStage.Status = StageStatus.Завершен;
                    
                    resultStage.Save();
                    // Schema must have been set through FillSchema; SetPositions orders the stage
                    // racers and only their Racer values are passed on.
                    StageRacerManager.Instance.ResultStage(resultStage, 
                        resultStage.Schema.SetPositions(resultStage, resultStage.GetRacers()).Select(sr => sr.Racer));
                    GlobalContext.Instance.DbManager.CommitTransaction();
                }
                catch (Exception)
                {
                    GlobalContext.Instance.DbManager.RollbackTransaction();
                    throw;
                }
            }
            return resultStage;
        }

        public StageItem AddItem(CompStage compStage)
        {
            // Numbering continues after the highest existing item: items 1, 2 and 5 give 6. Max
            // throws when Items is empty, so at least one item must already exist.
            var num = compStage.Items.Max(i => i.Item)+1;
            var item = StageItem.New(compStage, num);
            // The row is inserted before the item is added to the cached collection, so the
            // collection only holds stored items.
            StageItemManager.Instance.Insert(item);
            compStage.Items.Add(item);
            return item;
        }

        public StageItem DelItem(CompStage compStage, StageItem stageItem)
        {
            StageItemManager.Instance.Delete(stageItem);
            compStage.Items.Remove(stageItem);
            return stageItem;
        }
    }
}
