/*
 * Maps a team row of the CM1TEAMS table, keyed by TEA_ID, to an abstract entity whose properties
 * are bound to columns. Its static shortcuts go through the TeamManager singleton to create an
 * instance or to load active or all teams.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    [TableName("CM1TEAMS")]
    [MapField("TEA_ID", "Id")]
    public abstract class Team : AutoSaveIdEntity<Team>
    {
        #region Fileds

        [MapField("TEA_DESC")]
        public abstract string Desc { get; set; }
        [MapField("TEA_STATUS")]
        public abstract TeamStatus Status { get; set; }
        [MapField("TEA_COMMENT")]
        public abstract string Comment { get; set; }

        #endregion

        public static Team New()
        {
            return BaseManager<TeamManager, Team>.Instance.CreateInstance();
        }

        public static List<Team> SelectActive()
        {
            return BaseManager<TeamManager, Team>.Instance.SelectActive();
        }

        public static List<Team> AllTeams()
        {
            return BaseManager<TeamManager, Team>.Instance.SelectAll();
        }
    }
}
