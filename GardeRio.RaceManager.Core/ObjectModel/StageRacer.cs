/*
 * Holds one racer's row in one stage of a competition, keyed by competition, racer and stage, with
 * grid and result positions. The unmapped lap and result fields are not stored in this table; Set
 * and SetResult fill them through LapAccessor and ResultLapManager, and StageRacerHelper forwards
 * saving, laps and results to the managers.
 */
using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectModel
{
	[TableName("CM1STAGERACERS")]
	public abstract class StageRacer : EditableEntity
	{
		#region Fields
		[MapIgnore]
		public abstract Nullable<int> Position { get; set; }
		[MapIgnore]
		public int PositionSort { get { return Position ?? int.MaxValue; } }

		[MapIgnore]
		public abstract Nullable<TimeSpan> LastTime { get; set; }
		[MapIgnore]
		public abstract Nullable<TimeSpan> BestTime { get; set; }
		[MapIgnore]
		public abstract Nullable<TimeSpan> SecondTime { get; set; }
		[MapIgnore]
		public abstract Nullable<int> NumLaps { get; set; }

		[MapIgnore]
		public abstract Nullable<int> Dec { get; set; }
		[MapIgnore]
		public abstract Nullable<int> Fine { get; set; }
		[MapIgnore]
		public Nullable<decimal> TotalResult { get { return (NumLaps ?? 0) + Convert.ToDecimal(Dec??0)/100 - (Fine ?? 0); } }
		#endregion

		#region KEY: CompId + RacerId + Stage
		[MapField("STR_COMP"), PrimaryKey(0)]
		public abstract int CompId { get; protected internal set; }
		[MapField("STR_RACER"), PrimaryKey(1)]
		public abstract int RacerId { get; protected internal set; }
		[MapField("STR_STAGE"), PrimaryKey(2)]
		public abstract Stage Stage { get; protected internal set; }
		[MapField("STR_NETTING")]
		public abstract Nullable<int> NettingId { get; set; }
		#endregion

		#region Fields: from db
		[MapField("STR_START")]
		public abstract Nullable<int> StartPosition { get; protected internal set; }
		[MapField("STR_RESULT")]
		public abstract Nullable<int> ResultPosition { get; protected internal set; }
		[MapField("STR_ITEM")]
		public abstract Nullable<int> Item { get; set; }
		[MapField("STR_TRACK")]
		public abstract Nullable<int> StartTrack { get; set; }
		#endregion

		#region Associations
		[Association(ThisKey = "CompId", OtherKey = "Id")]
		public Competition Comp { get; set; }
		[Association(ThisKey = "RacerId", OtherKey = "Id")]
		public Racer Racer { get; set; }
		[Association(ThisKey = "CompId,RacerId", OtherKey = "CompId,RacerId")]
		public CompRacer CompRacer { get; set; }
		[Association(ThisKey = "CompId,Stage,Item", OtherKey = "CompId,Stage,Item")]
		public StageItem StageItem { get; set; }
		#endregion

		#region Constructor
		/// <summary>
		/// Only the three key fields are copied from the stage and racer; positions, item and track
		/// are left for later writes.
		/// </summary>
		public static StageRacer New(CompStage compStage, Racer racer)
		{
			StageRacer stageRacer = StageRacerManager.Instance.CreateInstance();
			stageRacer.CompId = compStage.CompId;
			stageRacer.RacerId = racer.Id;
			stageRacer.Stage = compStage.Stage;
			return stageRacer;
		}

		public StageRacer Set(int racePart, TimeSpan raceTime)
		{
			NumLaps = LapAccessor.Instance.GetNumLaps(CompId, Stage, RacerId, racePart, raceTime);
			LastTime = LapAccessor.Instance.GetLastTime(CompId, Stage, RacerId, racePart, raceTime);
			BestTime = LapAccessor.Instance.GetBestTime(CompId, Stage, RacerId, racePart, raceTime);
			SecondTime = LapAccessor.Instance.GetSecondTime(CompId, Stage, RacerId, racePart, raceTime);
			return this;
		}

		public StageRacer SetResult()
		{
			Set(9, TimeSpan.Zero);
			// Without a result lap, Dec and Fine keep their previous values.
			var resultLap = ResultLapManager.Instance.SelectByRacer(this);
			if (resultLap != null)
			{
				// The stored decimal is scaled back to hundredths, the inverse of SetResultLap:
				// 0.37 becomes 37.
				Dec = Convert.ToInt32(resultLap.Dec * 100);
				Fine = resultLap.Fine;
			}
			return this;
		}

		#endregion

		public StageRacer Set(Racer racer, CompRacer compRacer)
		{
			this.Racer = racer;
			this.CompRacer = compRacer;
			return this;
		}

		public StageRacer Set(StageItem stageItem)
		{
			this.StageItem = stageItem;
			return this;
		}
	}

	public static class StageRacerHelper
	{
		/// <summary>
		/// The argument order differs from LapManager.AddLap, which takes race time and part before
		/// the lap time.
		/// </summary>
		public static bool AddLap(this StageRacer stageRacer, TimeSpan lastTime, int racePart, TimeSpan raceTime)
		{
			return LapManager.Instance.AddLap(stageRacer, raceTime, racePart, lastTime);
		}

		public static bool DelBestLap(this StageRacer stageRacer)
		{
			return LapManager.Instance.DelBestLap(stageRacer);
		}

		public static bool SetResultLap(this StageRacer stageRacer, int dec, int fine)
		{
			// dec is in hundredths: 37 is stored as 0.37, and the division is done in decimal so
			// no fraction is lost.
			return ResultLapManager.Instance.SetResultLap(stageRacer, Convert.ToDecimal(dec) / 100, fine);
		}

		/// <summary>
		/// Save only updates an existing row; new stage racers are inserted by FillStage.
		/// </summary>
		public static void Save(this StageRacer obj)
		{
			StageRacerManager.Instance.Update(obj);
		}

		/// <summary>
		/// Reloads the row and copies it into this same object, leaving it unchanged if the row is
		/// gone.
		/// </summary>
		public static StageRacer Refresh(this StageRacer stageRacer)
		{
			return StageRacerManager.Instance.Refresh(stageRacer);
		}
	}
}
