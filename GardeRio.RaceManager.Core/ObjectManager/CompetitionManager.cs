/*
 * Stores competitions and picks racers for their stages. Create inserts a new competition and then
 * adds one stage record per schema stage and one netting record per schema netting, but only when
 * the insert returned a non-zero id. Edit updates the row and saves each loaded stage.
 * FillFromStages first uses HasStartStage to check that every feeding stage is finished, then
 * gathers a slice of each feeder's results; FillFromRaiting takes the approved entries instead.
 */
using System.Collections.Generic;
using System.Linq;
using GardeRio.RaceManager.Core.ObjectModel;
using GardeRio.RaceManager.Core.ObjectLogic;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    public class CompetitionManager : BaseManager<CompetitionManager, Competition>
    {
        public List<Competition> SelectActive()
        {
            return Table.SelectActive().ToList();
        }

        public Competition Create(Competition comp)
        {
            if ( comp.Id != 0 ) return comp; // уже созданые соревнования нельзя редактировать

            comp.Id = Insert(comp);
            // A zero id from Insert counts as a failed insert, so no stages or nettings are added.
            if ( comp.Id == 0 ) return comp;

            foreach ( var stage in comp.Schema.Stages ) {
                CompStageManager.Instance.AddStageToComp(comp, stage.Key, stage.Value);
            }

            foreach ( var netting in comp.Schema.Nettings ) {
                CompNettingManager.Instance.AddNettingToComp(comp, netting);
            }

            comp.Stages = null; // переачитать

            return comp;
        }

        public Competition SetSchema(Competition comp)
        {
            if ( comp.Id != 0 ) return comp; // уже созданые соревнования нельзя редактировать

            comp.Id = Insert(comp);
            if ( comp.Id == 0 ) return comp;

            foreach ( var stage in comp.Schema.Stages ) {
                CompStageManager.Instance.AddStageToComp(comp, stage.Key, stage.Value);
            }

            foreach ( var netting in comp.Schema.Nettings ) {
                CompNettingManager.Instance.AddNettingToComp(comp, netting);
            }

            comp.Stages = null; // переачитать

            return comp;
        }

        public Competition Edit(Competition comp)
        {
            // Only a competition that already has an id is updated; a new one is returned
            // unchanged.
            if ( comp.Id == 0 ) return comp;

            Update(comp);
            foreach ( var cs in comp.Stages ) {
                cs.Save();
            }

            comp.Stages = null; // переачитать

            return comp;
        }

        public bool HasStartStage(Competition comp, Stage stage)
        {
            // A stage is a feeder when its schema's FilledRule has the given stage as a key; if no
            // stage feeds it, All over the empty sequence returns true.
            var stages = comp.Stages.Where(s => s.Schema.FilledRule.ContainsKey(stage));
            return stages.All(s => s.Status == StageStatus.Завершен);
        }

        public IEnumerable<Racer> FillFromStages(Competition comp, Stage stage)
        {
            if ( !HasStartStage(comp, stage) ) return new List<Racer>();

            var list = new List<StageRacer>();
            foreach ( var compStage in comp.Stages.Where(cs => cs.Schema.FilledRule.ContainsKey(stage)) ) {
                var rule = compStage.Schema.FilledRule;
                // The first argument is the sum of the counts of rule entries enumerated before
                // the target stage, and the stage's own count is the second; for example, rule
                // {A:4, B:2, C:3} with stage C gives 6 and 3.
                var racePartLimit = rule.TakeWhile(fr => fr.Key != stage).Sum(fr => fr.Value);
                list.AddRange(compStage.GetResult(racePartLimit, rule[stage]));
            }
            // Results from several feeders are concatenated in the order comp.Stages yields them,
            // and duplicates are not removed.
            return list.Select(sr => sr.Racer);
        }

        public IEnumerable<Racer> FillFromRaiting(Competition comp)
        {
            var racers = CompetitionHelper.GetApproveRacers(comp);
            return racers.Select(cr => cr.Racer);
        }
    }
}
