/*
 * Maps a competition row, with its descriptive fields, type, status, schema id and minimum lap
 * time. Its stages and nettings are loaded from their managers on first access and then cached on
 * the instance. The competition schema is not stored as an object: it is looked up in
 * SchemaRegistrator by SchemaId each time it is read. New creates an instance with the first
 * registered schema already chosen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    [TableName("CM1COMPETITIONS")]
    [MapField("COM_ID", "Id")]
    public abstract class Competition : Entity
    {
        ObservableCollection<CompStage> _stages;
        ObservableCollection<CompNetting> _nettings;

        [MapField("COM_DESC")]
        public abstract string Desc { get; set; }

        [MapField("COM_TYPE")]
        public abstract CompType Type { get; set; }

        [MapField("COM_STATUS")]
        public abstract CompStatus Status { get; set; }
        
        [MapField("COM_SCHEMA")]
        public abstract int SchemaId { get; set; }

        [MapField("COM_COMMENT")]
        public abstract string Comment { get; set; }

        [MapField("COM_NUMBER")]
        public abstract Int32? Number { get; set; }

        [MapField("COM_NAME")]
        public abstract string Name { get; set; }

        [MapField("COM_ORGANIZER")]
        public abstract string Organizer { get; set; }

        [MapField("COM_DATE")]
        public abstract DateTime? Date { get; set; }
        
        [MapField("COM_PLACE")]
        public abstract string Place { get; set; }

        [MapField("COM_DIRECTOR")]
        public abstract string MainDirector { get; set; }
                
        [MapField("COM_MINLAPTIME")]
        public abstract TimeSpan? MinLapTime { get; set; }

        public ICompSchema Schema
        {
            get
            {
                // The lookup runs on every read, so changing SchemaId changes the schema returned
                // at once.
                return SchemaRegistrator.Schemas[SchemaId];
            }
        }

        public ObservableCollection<CompStage> Stages
        {
            // The stages are read once and cached. For a competition whose Id is still 0 the
            // cached list starts empty, because GetFromComp skips the query.
            get { return _stages ?? (_stages = new ObservableCollection<CompStage>(CompStageManager.Instance.GetFromComp(this))); }
            internal set { _stages = value; }
        }

        public ObservableCollection<CompNetting> Nettings
        {
            // The nettings are cached the same way as Stages.
            get { return _nettings ?? (_nettings = new ObservableCollection<CompNetting>(CompNettingManager.Instance.GetFromComp(this))); }
            internal set { _nettings = value; }
        }

        public static Competition New()
        {
            var c = CompetitionManager.Instance.CreateInstance();
            // At least one schema must be registered, or First throws. The first key in the
            // collection becomes the default.
            c.SchemaId = SchemaRegistrator.Schemas.First().Key;
            return c;
        }

        public static List<Competition> SelectActive()
        {
            return CompetitionManager.Instance.SelectActive();
        }
    }
}
