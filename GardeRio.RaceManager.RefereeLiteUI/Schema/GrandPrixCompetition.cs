/*
 * Describes one competition format as a chain of four stages (registration, qualification, final
 * and result), each handled by a private IStageSchema. Each schema decides how racers enter its
 * stage, how heats are sized and how finishing order is computed. Callers reach a stage's schema
 * through the Stages dictionary keyed by Stage. Each schema's FilledRule names the stage that
 * follows it, so the chain runs registration to qualification to final to result. Heat sizing in
 * the final and the transfer rules read the track count from the current settings at each call,
 * and Netting defines four shared groups and which groups a racer's own group may be counted in.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.RefereeLiteUI.Schema
{
    public class GrandPrixCompetition : ICompSchema
    {
        public string SchemaName => "Чемпионат России";

        /// <summary>
        /// One schema instance per stage, created with the competition object and returned to every
        /// caller of Stages.
        /// </summary>
        private readonly IDictionary<Stage, IStageSchema> _stages = new Dictionary<Stage, IStageSchema>
        {
            { Stage.Регистрация, new RegistrStage() },
            { Stage.Квалификация, new LapTimeStage() },
            { Stage.Финал, new FinalStage() },
            { Stage.Результат, new ResultStage() }
        };
        public IDictionary<Stage, IStageSchema> Stages => _stages;

        private readonly IList<INetting> _nettings = new List<INetting>
        {
            Netting.V,
            Netting.U,
            Netting.S,
            Netting.M,
        };
        public IList<INetting> Nettings => _nettings;

        public bool IsNetting(CompRacer compRacer, INetting netting)
            => false;

        /// <summary>
        /// Registration stage: racers are drawn from the rating list and placed in a single group.
        /// </summary>
        private class RegistrStage : IStageSchema
        {
            /// <summary>
            /// Orders by rating, highest first, and ignores the timing arguments; the sort is
            /// deferred, so ratings are read only when the result is enumerated.
            /// </summary>
            public IOrderedEnumerable<StageRacer> SetPositions(ICompStage compStage, IList<StageRacer> stageRacers, TimeSpan? raceTime, int? racePart)
                => stageRacers.OrderByDescending(sr => sr.Racer.Rating);

            public IEnumerable<Racer> FillStage(Competition comp)
                => CompetitionManager.Instance.FillFromRaiting(comp);

            /// <summary>
            /// One group holding every racer: count 12 gives [12].
            /// </summary>
            public IEnumerable<int> GetGenerateItemsRule(int count)
                => new int[] { count };

            /// <summary>
            /// Each stage lists only its successor, always with int.MaxValue; here the successor is
            /// qualification, and the result stage lists none.
            /// </summary>
            private readonly Dictionary<Stage, int> _filledRule = new Dictionary<Stage, int> { { Stage.Квалификация, int.MaxValue } };
            public IDictionary<Stage, int> FilledRule => _filledRule;
            public IList<int> GetTransRule => SchemaRegistrator.GetTransRule(Common.Core.SettingsManager.Current.TrackCount.Value);

            public TimeSpan? DefaultRaceTime => null;
            public TimeSpan? DefaultWaitTime => null;
            public TimeSpan? DefaultTrialTime => null;
        }
        private class LapTimeStage : IStageSchema
        {
            /// <summary>
            /// A missing race time becomes zero and a missing part becomes 1 before LapManager
            /// ranks the racers by best time.
            /// </summary>
            public IOrderedEnumerable<StageRacer> SetPositions(ICompStage compStage, IList<StageRacer> stageRacers, TimeSpan? raceTime = null, int? racePart = null)
                => LapManager.Instance.SetBestTime(compStage, stageRacers, raceTime ?? TimeSpan.Zero, racePart ?? 1);

            public IEnumerable<Racer> FillStage(Competition comp)
                => CompetitionManager.Instance.FillFromStages(comp, Stage.Квалификация);

            /// <summary>
            /// One racer per heat: count 3 gives [1, 1, 1], and count 0 gives an empty rule.
            /// </summary>
            public IEnumerable<int> GetGenerateItemsRule(int count)
            {
                var rule = new int[count];
                for (int i = 0; i < count; i++)
                    rule[i] = 1;
                return rule;
            }

            private readonly Dictionary<Stage, int> _filledRule = new Dictionary<Stage, int> { { Stage.Финал, int.MaxValue } };
            public IDictionary<Stage, int> FilledRule => _filledRule;
            public IList<int> GetTransRule => SchemaRegistrator.GetTransRule(Common.Core.SettingsManager.Current.TrackCount.Value);

            public TimeSpan? DefaultRaceTime => TimeSpan.FromSeconds(30);
            public TimeSpan? DefaultWaitTime => TimeSpan.FromSeconds(10);
            public TimeSpan? DefaultTrialTime => null;
        }
        private class FinalStage : IStageSchema
        {
            /// <summary>
            /// A missing part defaults to the track count plus one, so with 4 tracks the part is 5;
            /// a missing race time becomes zero.
            /// </summary>
            public IOrderedEnumerable<StageRacer> SetPositions(ICompStage compStage, IList<StageRacer> stageRacers, TimeSpan? raceTime = null, int? racePart = null)
                => LapManager.Instance.SetPositions(compStage, stageRacers, raceTime ?? TimeSpan.Zero, racePart ?? Common.Core.SettingsManager.Current.TrackCount.Value + 1);

            public IEnumerable<Racer> FillStage(Competition comp)
                => CompetitionManager.Instance.FillFromStages(comp, Stage.Финал);

            /// <summary>
            /// Splits racers into full heats of trackCount plus one smaller heat for the remainder.
            /// For example, 10 racers on 4 tracks gives [4, 4, 2], while 8 racers gives [4, 4]
            /// because the remainder is zero. The track count must be non-zero, or the division
            /// throws.
            /// </summary>
            public IEnumerable<int> GetGenerateItemsRule(int count)
            {
                var trackCount = Common.Core.SettingsManager.Current.TrackCount.Value;
                var rule = new List<int>();
                for (int i = 0; i < count / trackCount; i++)
                    rule.Add(trackCount);
                if (count % trackCount > 0)
                    rule.Add(count % trackCount);
                return rule;
            }

            private readonly Dictionary<Stage, int> _filledRule = new Dictionary<Stage, int> { { Stage.Результат, int.MaxValue } };
            public IDictionary<Stage, int> FilledRule => _filledRule;
            public IList<int> GetTransRule => SchemaRegistrator.GetTransRule(Common.Core.SettingsManager.Current.TrackCount.Value);

            public TimeSpan? DefaultRaceTime => TimeSpan.FromSeconds(30);
            public TimeSpan? DefaultWaitTime => TimeSpan.FromSeconds(10);
            public TimeSpan? DefaultTrialTime => TimeSpan.FromSeconds(10);
        }
        /// <summary>
        /// Last stage of the chain; its FilledRule is empty, so no stage follows it.
        /// </summary>
        private class ResultStage : IStageSchema
        {
            /// <summary>
            /// Keeps the order racers had on entry, by ascending StartPosition; ties keep their
            /// input order because OrderBy is stable.
            /// </summary>
            public IOrderedEnumerable<StageRacer> SetPositions(ICompStage compStage, IList<StageRacer> stageRacers, TimeSpan? raceTime, int? racePart)
                => stageRacers.OrderBy(sr => sr.StartPosition);

            public IEnumerable<Racer> FillStage(Competition comp)
                => CompetitionManager.Instance.FillFromStages(comp, Stage.Результат);

            public IEnumerable<int> GetGenerateItemsRule(int count)
                => new int[] { count };

            private readonly Dictionary<Stage, int> _filledRule = new Dictionary<Stage, int> { };
            public IDictionary<Stage, int> FilledRule => _filledRule;
            public IList<int> GetTransRule => SchemaRegistrator.GetTransRule(Common.Core.SettingsManager.Current.TrackCount.Value);

            public TimeSpan? DefaultRaceTime => null;
            public TimeSpan? DefaultWaitTime => null;
            public TimeSpan? DefaultTrialTime => null;
        }

        /// <summary>
        /// Identity fields are set only through the private constructor, so the four static
        /// instances below are the only groups that exist.
        /// </summary>
        public class Netting : INetting
        {
            public int Id { get; private set; }
            public string Symbol { get; private set; }
            public string Name { get; private set; }

            /// <summary>
            /// These title fields have public setters on shared static instances, so any change is
            /// seen everywhere that group is used.
            /// </summary>
            public string PrintTitle { get; set; }
            public string MainTitle { get; set; }
            public string MainReferee { get; set; }
            public string SubTitle { get; set; }
            public string SubReferee { get; set; }
            /// <summary>
            /// The team symbol is the group symbol with "К" appended.
            /// </summary>
            public string TeamSymbol => Symbol + "К";

            /// <summary>
            /// Maps a racer's group Id to the group Ids it may be ranked in. For example, Id 4
            /// lists 1, 2 and 4 but not 3.
            /// </summary>
            private static readonly Dictionary<int, List<int>> AccessMap = new Dictionary<int, List<int>>
            {
                { 1, new List<int> { 1 } },
                { 2, new List<int> { 1, 2 } },
                { 3, new List<int> { 1, 2, 3 } },
                { 4, new List<int> { 1, 2, 4 } }
            };

            private Netting(int id, string symbol, string name,
                string printTitle, string mainTitle, string mainReferee, string subTitle, string subReferee)
            {
                Id = id;
                Symbol = symbol;
                Name = name;

                PrintTitle = printTitle;
                MainTitle = mainTitle;
                MainReferee = mainReferee;
                SubTitle = subTitle;
                SubReferee = subReferee;
            }

            /// <summary>
            /// Returns false when the racer has no group or its Id is not a key of AccessMap;
            /// otherwise it checks the target group's Id against that list, so a racer in group 3
            /// matches groups 1, 2 and 3.
            /// </summary>
            public static bool IsNetting(ChampRacer champRacer, INetting netting)
                => champRacer.NettingId != null && AccessMap.ContainsKey(champRacer.NettingId.Value) ? AccessMap[champRacer.NettingId.Value].Contains(netting.Id) : false;

            public static readonly Netting V = new Netting(1, "В", "Взрослые", "Кубок России по автомодельному спорту (трассовые модели)", "Главный судья СВК", "Иванов И.И.", "Заместитель главного судьи СВК", "Петров П.П.");
            public static readonly Netting U = new Netting(2, "Ю", "Юноши", "Кубок России по автомодельному спорту (трассовые модели) среди юношей", "Главный судья СВК", "Иванов И.И.", "Заместитель главного судьи СВК", "Петров П.П.");
            public static readonly Netting S = new Netting(3, "С", "Старшая возрастная группа", "Кубок России по автомодельному спорту (трассовые модели) в старшей возрастной группе", "Главный судья СВК", "Иванов И.И.", "Заместитель главного судьи СВК", "Петров П.П.");
            public static readonly Netting M = new Netting(4, "М", "Младшая возрастная группа", "Кубок России по автомодельному спорту (трассовые модели) в младшей возрастной группе", "Главный судья СВК", "Иванов И.И.", "Заместитель главного судьи СВК", "Петров П.П.");
        }
    }
}
