/*
 * Maps a championship-team link to table CM1CHAMPTEAMS. The key is made of the championship and
 * team ids, and Champ and Team are references resolved by association.
 */
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    [TableName("CM1CHAMPTEAMS")]
    public abstract class ChampTeam : AutoSaveEntity<ChampTeam>
    {
        /// <summary>
        /// The key order is ChampId at 0 and TeamId at 1.
        /// </summary>
        [MapField("CHT_CHAMP"), PrimaryKey(0)]
        public abstract int ChampId { get; protected internal set; }

        [MapField("CHT_TEAM"), PrimaryKey(1)]
        public abstract int TeamId { get; protected internal set; }

        [Association(ThisKey = "ChampId", OtherKey = "Id")]
        public Championship Champ { get; set; }

        [Association(ThisKey = "TeamId", OtherKey = "Id")]
        public Team Team { get; set; }

        /// <summary>
        /// Returns this so that it can be used inside a LINQ Select projection.
        /// </summary>
        public ChampTeam Set(Championship champ, Team team)
        {
            Champ = champ;
            Team = team;
            return this;
        }
    }
}
