/*
 * Maps one numbered item of a competition stage to CM1STAGEITEMS. The key is made of Item, CompId
 * and Stage, in that order. Status, RacePart and RaceTime are settable columns, and Comp is
 * resolved by association.
 */
using System;
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectLogic;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    [TableName("CM1STAGEITEMS")]
    public abstract class StageItem : EditableEntity, ICompStage
    {
        [MapField("STI_ITEM"), PrimaryKey(0)]
        public abstract int Item { get; protected internal set; }

        [MapField("STI_COMP"), PrimaryKey(1)]
        public abstract int CompId { get; protected internal set; }

        [MapField("STI_STAGE"), PrimaryKey(2)]
        public abstract Stage Stage { get; protected internal set; }

        [MapField("STI_STATUS")]
        public abstract StageItemStatus Status { get; set; }
    
        [MapField("STI_RACEPART")]
        public abstract int RacePart { get; set; }

        [MapField("STI_RACETIME")]
        public abstract TimeSpan RaceTime { get; set; }

        [Association(ThisKey = "CompId", OtherKey = "Id")]
        public Competition Comp { get; set; }

        /// <summary>
        /// Builds an instance through StageItemManager and copies CompId and Stage from the
        /// CompStage. Only the three key fields are set, so Status, RacePart and RaceTime keep
        /// their default values. Nothing is written to the database here.
        /// </summary>
        public static StageItem New(CompStage compStage, int item)
        {
            StageItem stageItem = AnyBaseManager<StageItemManager, StageItem>.Instance.CreateInstance();
            stageItem.CompId = compStage.CompId;
            stageItem.Stage = compStage.Stage;
            stageItem.Item = item;
            return stageItem;
        }
    }
}
