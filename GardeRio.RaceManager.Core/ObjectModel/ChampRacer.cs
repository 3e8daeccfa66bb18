/*
 * Maps a racer's entry in one championship, keyed by championship and racer. Related objects are
 * loaded lazily through the managers and then cached. The Netting property depends on Champ having
 * been assigned.
 */
using System.Linq;
using System.Collections.Generic;

using BLToolkit.DataAccess;
using BLToolkit.Mapping;

using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectModel
{
	[TableName("CM1CHAMPRACERS")]
	public abstract class ChampRacer : AutoSaveEntity<ChampRacer>
	{
		[MapField("CHR_CHAMP"), PrimaryKey(0)]
		public abstract int ChampId { get; protected internal set; }

		[MapField("CHR_RACER"), PrimaryKey(1)]
		public abstract int RacerId { get; protected internal set; }

		[MapField("CHR_TEAM")]
		public abstract int? TeamId { get; set; }

		[MapField("CHR_NETTING")]
		public abstract int? NettingId { get; set; }

		[MapField("CHR_RANK")]
		public abstract string Rank { get; set; }

		[MapField("CHR_RUSSIAN")]
		public abstract bool IsRussian { get; set; }

		[MapField("CHR_STATUS")]
		public abstract ChampRacerStatus Status { get; set; }

		[Association(ThisKey = "ChampId", OtherKey = "Id")]
		public Championship Champ { get; set; }

		[Association(ThisKey = "RacerId", OtherKey = "Id")]
		public Racer Racer { get; set; }

		[Association(ThisKey = "TeamId", OtherKey = "Id")]
		public Team Team { get; set; }
		
		/// <summary>
		/// Assigns only the navigation objects; ChampId and RacerId stay as they were, so this does
		/// not move the entry to another key.
		/// </summary>
		public ChampRacer Set(Championship champ, Racer racer) 
		{ 
			Champ = champ;
			Racer = racer;
			return this;
		}

		/// <summary>
		/// Returns null when Champ is unset or when none of the championship's nettings has an Id
		/// equal to NettingId.
		/// </summary>
		public INetting Netting
		{
			get
			{ 
				if (Champ != null)
					return Champ.Nettings.FirstOrDefault(n => n.Id == NettingId);
				return null;
			}
		}

		Dictionary<string, CarclassRacer> _carclasses;
		public Dictionary<string, CarclassRacer> Carclasses
		{
			get
			{ 
				// Built once on first read and then cached, so later changes in the database are
				// not seen. ToDictionary throws if two car classes share a Code.
				return _carclasses ?? (_carclasses = CarclassRacerManager.Instance.GetCarclasses(this)
					.ToDictionary(c => c.Key.Code, c => c.Value));
			}
		}

		Dictionary<int, NettingRacer> _nettings;
		public Dictionary<int, NettingRacer> Nettings
		{
			get
			{ 
				// Keyed by NettingId, so two rows with the same NettingId make ToDictionary throw.
				// The internal setter lets manager code replace the cache.
				return _nettings ?? (_nettings = NettingRacerManager.Instance.GetTeamsByRacer(this)
					.ToDictionary(n => n.NettingId, n => n));
			}
			internal set
			{
				_nettings = value;
			}
		}
	}
}
