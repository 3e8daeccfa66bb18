/*
 * Extension methods on Competition that pass saving, racer registration, listing, stage start and
 * results on to the managers. Most calls are one-line forwards. Save picks create or edit by Id,
 * and GetNotAddedRacers is built as a query over two tables.
 */
using System.Collections.Generic;
using System.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectLogic
{
    public static class CompetitionHelper
    {
        public static Competition Create(this Competition comp)
        {
            return BaseManager<CompetitionManager, Competition>.Instance.Create(comp);
        }

        public static Competition Save(this Competition comp)
        {
            // Id 0 marks a competition not yet stored, so it is created; any other Id is edited.
            if (comp.Id == 0)
                return BaseManager<CompetitionManager, Competition>.Instance.Create(comp);
            return BaseManager<CompetitionManager, Competition>.Instance.Edit(comp);
        }

        public static CompRacer AddRacer(this Competition comp, Racer racer, INetting netting)
        {
            return AnyBaseManager<CompRacerManager, CompRacer>.Instance.SetRacerForComp(comp, racer, netting);
        }

        public static bool DelRacer(this Competition comp, Racer racer)
        {
            return AnyBaseManager<CompRacerManager, CompRacer>.Instance.DelRacer(comp, racer);
        }

        public static List<CompRacer> GetRacers(this Competition comp)
        {
            return AnyBaseManager<CompRacerManager, CompRacer>.Instance.GetRacers(comp);
        }

        public static List<CompRacer> GetApproveRacers(this Competition comp)
        {
            return AnyBaseManager<CompRacerManager, CompRacer>.Instance.GetApproveRacers(comp);
        }

        public static List<Racer> GetNotAddedRacers(this Competition comp)
        {
            // Takes every racer from RacerManager's table except those already linked to this
            // competition. A competition with no racers returns all racers.
            return BaseManager<RacerManager, Racer>.Table.NotIn(AnyBaseManager<CompRacerManager, CompRacer>.Table.Racers(comp).Select(cr => cr.Racer)).ToList();
        }

        public static CompStage StartStage(this Competition comp, Stage stage)
        {
            // Matches on the Stage value; if the competition has no such stage, the method returns
            // null and starts nothing.
            CompStage cs = comp.Stages.FirstOrDefault(s => s.Stage == stage);
            return cs == null ? null : cs.Start(comp);
        }

        public static void StartComp(this Competition comp, CompStage compStage)
        {
            AnyBaseManager<CompRacerManager, CompRacer>.Instance.StartComp(comp, compStage);
        }

        public static void ResultComp(this Competition comp, CompStage compStage)
        {
            AnyBaseManager<CompRacerManager, CompRacer>.Instance.ResultComp(comp, compStage);
        }

        public static List<RacerResult> GetResultComp(this Competition comp, INetting netting)
        {
            return AnyBaseManager<RacerResultManager, RacerResult>.Instance.GetResult(comp, netting);
        }
    }
}
