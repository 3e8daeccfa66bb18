/*
 * Maps a racer's final result position in a competition for one netting, with links to the
 * competition and racer rows.
 */
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectModel
{
	[TableName("CM1RACERRESULTS")]
	public abstract class RacerResult
	{
		#region Fields
		/// <summary>
		/// The key is competition, racer and netting together, so one racer can hold a separate
		/// result in each netting of a competition.
		/// </summary>
		[MapField("RRS_COMP"), PrimaryKey(0)]
		public abstract int CompId { get; protected internal set; }
		[MapField("RRS_RACER"), PrimaryKey(1)]
		public abstract int RacerId { get; protected internal set; }
		[MapField("RRS_NETTING"), PrimaryKey(2)]
		public abstract int NettingId { get; protected internal set; }
		[MapField("RRS_RESULT")]
		public abstract int ResultPosition { get; protected internal set; }
		#endregion

		#region Associations
		[Association(ThisKey = "CompId", OtherKey = "Id")]
		public Competition Comp { get; set; }
		[Association(ThisKey = "RacerId", OtherKey = "Id")]
		public Racer Racer { get; set; }
		#endregion

		#region Constructor
		public static RacerResult New(CompRacer compRacer, INetting netting)
		{
			RacerResult racerResult = RacerResultManager.Instance.CreateInstance();
			racerResult.CompId = compRacer.CompId;
			racerResult.RacerId = compRacer.RacerId;
			racerResult.NettingId = netting.Id;
			return racerResult;
		}

		/// <summary>
		/// Attaches an already loaded racer and returns this instance for chaining.
		/// </summary>
		public RacerResult Set(Racer racer)
		{
			this.Racer = racer;
			return this;
		}
		#endregion
	}
}
