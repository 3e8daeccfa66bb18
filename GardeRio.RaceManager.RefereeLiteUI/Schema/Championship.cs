/*
 * Describes a grand-prix competition schema as four stages keyed by Stage, each an IStageSchema,
 * plus two nettings. Every stage defines how its racers are ordered, which racers it takes in, how
 * a racer count is split into groups, which stage it fills and its default race, wait and trial
 * times. Registration ranks by rating and fills from rating. Qualification and the final rank
 * through LapManager.SetBestTime and LapManager.SetPositions, the result keeps start order, and
 * these three call FillFromStages with their own Stage key. The stage and netting objects are
 * created once per schema instance and handed out as the same mutable collections.
 */
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.ObjectModel;
using GardeRio.Common.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GardeRio.RaceManager.RefereeLiteUI.Schema
{
    public class Championship : ICompSchema
    {
        #region Stages

        class RegistrStage : IStageSchema
        {
            /// <summary>
            /// Each stage's FilledRule names the stage that follows it in _stages, paired with
            /// int.MaxValue; ResultStage's rule is empty.
            /// </summary>
            private readonly Dictionary<Stage, int> _filledRule = new Dictionary<Stage, int>()
            {
                { Stage.Квалификация, int.MaxValue },
            };

            public IOrderedEnumerable<StageRacer> SetPositions(ICompStage compStage, IList<StageRacer> stageRacers,
                TimeSpan? raceTime, int? racePart)
            {
                // Ranks by Racer.Rating, highest first; compStage, raceTime and racePart are not
                // used.
                return stageRacers.OrderByDescending(sr => sr.Racer.Rating);
            }

            public IEnumerable<Racer> FillStage(Competition comp)
            {
                return CompetitionManager.Instance.FillFromRaiting(comp);
            }

            public IEnumerable<int> GetGenerateItemsRule(int count)
            {
                // All racers form one group: a count of 12 gives [12].
                return new int[] { count };
            }

            public IDictionary<Stage, int> FilledRule
            {
                get { return _filledRule; }
            }

            public IList<int> GetTransRule
            {
                // Looked up on every access, so it follows later changes to the track count.
                get { return SchemaRegistrator.GetTransRule(SettingsManager.Current.TrackCount.Value); }
            }

            public TimeSpan? DefaultRaceTime {get { return null; }}
            public TimeSpan? DefaultWaitTime { get { return null; } }
            public TimeSpan? DefaultTrialTime { get { return null; } } 
        }


        class LapTimeStage : IStageSchema
        {
            private readonly Dictionary<Stage, int> _filledRule = new Dictionary<Stage, int>()
            {
                { Stage.Финал, int.MaxValue },
            };

            /// <summary>
            /// Optional defaults declared here apply only to calls made through this class type;
            /// calls through IStageSchema use that interface's defaults.
            /// </summary>
            public IOrderedEnumerable<StageRacer> SetPositions(
                ICompStage compStage, IList<StageRacer> stageRacers,
                TimeSpan? raceTime = null, int? racePart = null)
            {
                // A missing time becomes zero and a missing part becomes part 1.
                return LapManager.Instance.SetBestTime(compStage, stageRacers, raceTime ?? TimeSpan.Zero,
                    racePart ?? 1);
            }

            public IEnumerable<Racer> FillStage(Competition comp)
            {
                return CompetitionManager.Instance.FillFromStages(comp, Stage.Квалификация);
            }

            public IEnumerable<int> GetGenerateItemsRule(int count)
            {
                // One group per racer: 3 gives [1, 1, 1] and 0 gives an empty array.
                var result = new int[count];
                for (int i = 0; i < count; i++)
                {
                    result[i] = 1;
                }

                return result;
            }

            public IDictionary<Stage, int> FilledRule
            {
                get { return _filledRule; }
            }

            public IList<int> GetTransRule
            {
                get { return SchemaRegistrator.GetTransRule(SettingsManager.Current.TrackCount.Value); }
            }

            public TimeSpan? DefaultRaceTime
            {
                // Qualification gets a 30-second race and a 10-second wait, with no trial time.
                get { return new TimeSpan(0, 0, 0, 30, 0); }
            }

            public TimeSpan? DefaultWaitTime
            {
                get { return new TimeSpan(0, 0, 0, 10, 0); }
            }

            public TimeSpan? DefaultTrialTime
            {
                get { return null; }
            }
        }



        class FinalStage : IStageSchema
        {
            private readonly Dictionary<Stage, int> _filledRule = new Dictionary<Stage, int>()
            {
                { Stage.Результат, int.MaxValue },
            };

            public IOrderedEnumerable<StageRacer> SetPositions(ICompStage compStage, IList<StageRacer> stageRacers,
                TimeSpan? raceTime = null, int? racePart = null)
            {
                // A missing part defaults to the track count plus one, so 9 for 8 tracks.
                return LapManager.Instance.SetPositions(compStage, stageRacers, raceTime ?? TimeSpan.Zero,
                    racePart ?? SettingsManager.Current.TrackCount.Value + 1);
            }

            public IEnumerable<Racer> FillStage(Competition comp)
            {
                return CompetitionManager.Instance.FillFromStages(comp, Stage.Финал);
            }

            public IEnumerable<int> GetGenerateItemsRule(int count)
            {
                var trackCount = SettingsManager.Current.TrackCount.Value;
                var result = new List<int>();
                // Full groups of trackCount, then the remainder: 19 racers on 8 tracks give [8, 8,
                // 3], 16 give [8, 8] and 5 give [5]. A track count of 0 throws
                // DivideByZeroException.
                for (int i = 0; i < count / trackCount; i++)
                {
                    result.Add(trackCount);
                }
                if (count % trackCount > 0)
                {
                    result.Add(count % trackCount);
                }
                return result;
            }

            public IDictionary<Stage, int> FilledRule
            {
                get { return _filledRule; }
            }

            public IList<int> GetTransRule
            {
                get { return SchemaRegistrator.GetTransRule(SettingsManager.Current.TrackCount.Value); }
            }


            public TimeSpan? DefaultRaceTime
            {
                get { return new TimeSpan(0, 0, 0, 30, 0); }
            }

            public TimeSpan? DefaultWaitTime
            {
                get { return new TimeSpan(0, 0, 0, 10, 0); }
            }

            public TimeSpan? DefaultTrialTime
            {
                // Of the four stages, only the final has a trial time.
                get { return new TimeSpan(0, 0, 0, 10, 0); }
            }
        }


        class ResultStage : IStageSchema
        {
            /// <summary>
            /// No entry, so this stage fills no other stage.
            /// </summary>
            private readonly Dictionary<Stage, int> _filledRule = new Dictionary<Stage, int>()
            {

            };

            public IOrderedEnumerable<StageRacer> SetPositions(ICompStage compStage, IList<StageRacer> stageRacers, TimeSpan? raceTime, int? racePart)
            {
                // Orders by StartPosition ascending; no lap data is read.
                return stageRacers.OrderBy(sr => sr.StartPosition);
            }

            public IEnumerable<Racer> FillStage(Competition comp)
            {
                return CompetitionManager.Instance.FillFromStages(comp, Stage.Результат);
            }

            public IEnumerable<int> GetGenerateItemsRule(int count)
            {
                return new int[] { count };
            }

            public IDictionary<Stage, int> FilledRule
            {
                get { return _filledRule; }
            }

            public IList<int> GetTransRule
            {
                get { return SchemaRegistrator.GetTransRule(SettingsManager.Current.TrackCount.Value); }
            }


            public TimeSpan? DefaultRaceTime { get { return null; } }
            public TimeSpan? DefaultWaitTime { get { return null; } }
            public TimeSpan? DefaultTrialTime { get { return null; } }
        }

        #endregion


        #region Netting
        class Netting : INetting
        {
            /// <summary>
            /// The constructor is private, so these two are the only instances, with Ids 1 and 2.
            /// </summary>
            public static readonly Netting Master = new Netting(1, "Мастер");
            public static readonly Netting Absolut = new Netting(2, "Абсолют");

            public int Id { get; private set; }

            public string Name { get; private set; }

            private Netting(int id, string name)
            {
                Id = id;
                Name = name;
            }
            
            public static bool IsNetting(CompRacer compRacer, INetting netting)
            {
                // A racer is in every netting whose Id is at most its NettingId: NettingId 2 is in
                // both Мастер and Абсолют, 1 only in Мастер, and 0 in neither.
                return compRacer.NettingId >= netting.Id;
            }
        }
        #endregion


        public string SchemaName { get { return "Схема Гранд-при"; } }


        /// <summary>
        /// Stages returns this dictionary itself, so changes made through it affect this schema
        /// instance.
        /// </summary>
        private readonly IDictionary<Stage, IStageSchema> _stages = new Dictionary<Stage, IStageSchema>()
        {
            { Stage.Регистрация, new RegistrStage() },
            { Stage.Квалификация, new LapTimeStage() },
            { Stage.Финал, new FinalStage() },
            { Stage.Результат, new ResultStage() },
        };
        public IDictionary<Stage, IStageSchema> Stages
        {
            get { return _stages; }
        }

        private readonly IList<INetting> _nettings = new List<INetting>()
        {
            Netting.Master,
            Netting.Absolut,
        };
        public IList<INetting> Nettings
        {
            get { return _nettings; }
        }

        /// <summary>
        /// Uses the nested Netting rule, which reads only netting.Id, so any INetting works here,
        /// not only the two built in.
        /// </summary>
        public bool IsNetting(CompRacer compRacer, INetting netting)
        {
            return Netting.IsNetting(compRacer, netting);
        }
    }
}
