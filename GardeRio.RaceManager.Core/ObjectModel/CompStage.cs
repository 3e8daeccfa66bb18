/*
 * Maps the competition stage row, keyed by stage and competition, with its trial, wait and race
 * times and its status. It also carries the stage schema, which is attached at run time through
 * FillSchema and never stored. Items are loaded lazily. CompStageHelper gives the entity extension
 * methods that pass each operation to the manager classes, so callers can write stage.Start(comp)
 * or stage.Result().
 */
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    [TableName("CM1COMPSTAGES")]
    public abstract class CompStage : EditableEntity, ICompStage
    {
        /// <summary>
        /// Stays null until Items is first read or is assigned by the setter.
        /// </summary>
        ObservableCollection<StageItem> _items;

        /// <summary>
        /// Stage and CompId together form the composite key, and AddStageToComp relies on it when
        /// it checks for an existing row.
        /// </summary>
        [MapField("CST_STAGE"), PrimaryKey(0)]
        public abstract Stage Stage { get; protected internal set; }

        [MapField("CST_COMP"), PrimaryKey(1)]
        public abstract int CompId { get; protected internal set; }

        [MapField("CST_TRIAL")]
        public abstract TimeSpan? TrialTime { get; set; }

        [MapField("CST_WAIT")]
        public abstract TimeSpan? WaitTime { get; set; }

        [MapField("CST_RACE")]
        public abstract TimeSpan? RaceTime { get; set; }
       
        [MapField("CST_STATUS")]
        public abstract StageStatus Status { get; set; }
        
        /// <summary>
        /// Not mapped to a column; SetPosition, ResultStage, GetTransRule and FilledRule all read
        /// through it, so FillSchema must be called first.
        /// </summary>
        internal IStageSchema Schema { get; set; }

        public ObservableCollection<RuleFilled> TransRules { get; set; }

        public ObservableCollection<StageItem> Items
        {
            // The items are read from the database on first access and then cached; later changes
            // must go through AddItem or DelItem to keep the cache in step.
            get { return _items ?? (_items = new ObservableCollection<StageItem>(this.GetItems())); }
            internal set { _items = value; }
        }

        protected CompStage()
        {
            // The collection starts empty, and nothing in this class loads rules into it.
            TransRules = new ObservableCollection<RuleFilled>();
        }
     
        public static List<CompStage> SelectActive()
        {
            return CompStageManager.Table.SelectByStatus(StageStatus.Создан).ToList();
        }

        public CompStage FillSchema(ICompSchema compSchema, Stage stage)
        {
            // The stage's schema is looked up by stage in the competition schema; the method
            // returns this so the call can be chained after a load.
            Schema = compSchema.Stages[stage];
            return this;
        }

        public IList<int> GetTransRule { get { return Schema.GetTransRule; } }
        public IDictionary<Stage, int> FilledRule { get { return Schema.FilledRule; } }
    }

    public static class CompStageHelper
    {
        /// <summary>
        /// Always updates an existing row and never inserts; rows are created by
        /// CompStageManager.AddStageToComp.
        /// </summary>
        public static int Save(this CompStage obj)
        {
            return CompStageManager.Instance.Update(obj);
        }

        public static CompStage Start(this CompStage compStage, Competition comp)
        {
            return CompStageManager.Instance.StartStage(comp, compStage);
        }

        public static CompStage Result(this CompStage compStage)
        {
            return CompStageManager.Instance.ResultStage(compStage);
        }

        public static List<StageItem> GetItems(this CompStage compStage)
        {
            return StageItemManager.Instance.GetItems(compStage);
        }

        public static List<StageRacer> GetRacers(this CompStage compStage)
        {
            return StageRacerManager.Instance.GetRacers(compStage);
        }

        public static List<StageRacer> GetResult(this CompStage compStage, int with=0, int count=int.MaxValue)
        {
            return StageRacerManager.Instance.GetResult(compStage, with, count);
        }

        /// <summary>
        /// raceTime and racePart are optional and passed straight to the schema; ResultStage calls
        /// SetPositions without them.
        /// </summary>
        public static IOrderedEnumerable<StageRacer> SetPosition(this CompStage compStage, IList<StageRacer> racers, TimeSpan? raceTime = null, int? racePart = null)
        {
            return compStage.Schema.SetPositions(compStage, racers, raceTime, racePart);
        }

        public static void AutoGenerateItems(this CompStage compStage, IList<StageRacer> stageRacers)
        {
            StageItemManager.Instance.AutoGenerate(compStage, stageRacers);
        }

        public static StageItem AddItem(this CompStage compStage)
        {
            return CompStageManager.Instance.AddItem(compStage);
        }

        public static StageItem DelItem(this CompStage compStage, StageItem stageItem)
        {
            return CompStageManager.Instance.DelItem(compStage, stageItem);
        }
    }
}
