/*
 * Maps a racer's entry into a competition with its netting and status; the key on competition and
 * racer allows each racer once per competition.
 */
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectModel
{
	[TableName("CM1COMPRACERS")]
	public abstract class CompRacer : EditableEntity
	{
		#region KEY: CompId + RacerId

		[MapField("CMR_COMP"), PrimaryKey(0)]
		public abstract int CompId { get; protected internal set; }
		[MapField("CMR_RACER"), PrimaryKey(1)]
		public abstract int RacerId { get; protected internal set; }
		#endregion

		#region Fields

		[MapField("CMR_NETTING")]
		public abstract int NettingId { get; set; }
		[MapField("CMR_STATUS")]
		public abstract CompRacerStatus Status { get; set; }
		#endregion

		#region Associations
		[Association(ThisKey = "RacerId", OtherKey = "Id")]
		public Racer Racer { get; set; }
		#endregion


		/// <summary>
		/// Stores a loaded racer on the entry and returns it, so the call can be chained after a
		/// query.
		/// </summary>
		public CompRacer Set(Racer racer)
		{
			this.Racer = racer;
			return this;
		}
	}
}
