/*
 * Maps a team's entry in one car class within a championship, recording a netting and a racer id.
 * The Team and Carclass associations are joined through TeamId and CarclassId.
 */
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    public abstract class TeamCarclass : AutoSaveEntity<TeamCarclass>
    {
        [PrimaryKey(0), MapField("TEC_CHAMP")]
        public abstract int ChampId { get; protected internal set; }

        [PrimaryKey(2), MapField("TEC_TEAM")]
        public abstract int TeamId { get; protected internal set; }

        [PrimaryKey(3), MapField("TEC_CARCLASS")]
        public abstract int CarclassId { get; protected internal set; }

        [MapField("TEC_NETTING")]
        public abstract int NettingId { get; set; }

        [MapField("TEC_RACER")]
        public abstract int RacerId { get; set; }

        [Association(ThisKey = "TeamId", OtherKey = "Id")]
        public Team Team { get; set; }

        [Association(ThisKey = "CarclassId", OtherKey = "Id")]
        public Carclass Carclass { get; set; }

        /// <summary>
        /// Both Set overloads only assign the navigation object and return this for chaining; they
        /// leave TeamId and CarclassId unchanged.
        /// </summary>
        public TeamCarclass Set(Team team)
        {
            Team = team;
            return this;
        }
        public TeamCarclass Set(Carclass carclass)
        {
            Carclass = carclass;
            return this;
        }
    }
}
