/*
 * Stores one racer's qualification entry and lap times; AddLap keeps the best and second best
 * times, while Position, LastTime and Racer are kept in memory only.
 */
using System;
using BLToolkit.EditableObjects;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
	[TableName("CM1QUALRACERS")]
	[MapField("QLR_QUAL", "FrsId")]
	[MapField("QLR_RACER", "ScnId")]
	public abstract class QualRacer : JoinEntitys<Qualification, Racer>
	{
		[MapField("QLR_STARTING")]
		public abstract int Starting { get; set; }

		[MapField("QLR_STATUS")]
		public abstract QualRacerStatus Status { get; set; }

		[MapIgnore]
		public abstract Nullable<Int32> Position { get; set; }

		[MapIgnore]
		public abstract Nullable<TimeSpan> LastTime { get; set; }

		[MapField("QLR_BESTTIME")]
		public abstract Nullable<TimeSpan> BestTime { get; set; }

		[MapField("QLR_SECONDTIME")]
		public abstract Nullable<TimeSpan> SecondTime { get; set; }

		[MapField("QLR_NUMLAPS")]
		public abstract Nullable<Decimal> NumLaps { get; set; }
		
		[MapIgnore]
		public Racer Racer { get; set; }

		/// <summary>
		/// Returns the same object so it can be used inside a query projection.
		/// </summary>
		public QualRacer Set(Racer racer)
		{
			Racer = racer;
			return this;
		}

		public bool AddLap(TimeSpan time)
		{
			// Every lap is counted, even one that improves neither time.
			NumLaps = (NumLaps ?? 0) + 1;
			LastTime = time;
			// E.g. best 62s and second 65s: a 61s lap gives best 61 and second 62; a 63s lap only
			// replaces second; a 70s lap returns false.
			if (BestTime == null || BestTime > LastTime)
			{
				SecondTime = BestTime;
				BestTime = LastTime;
				return true;
			}
			else if (SecondTime > LastTime || SecondTime == null)
			{
				SecondTime = LastTime;
				return true;
			}
			else
			{
				return false;
			}
		}

		protected QualRacer() { }
	}
}
