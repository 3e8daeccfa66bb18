/*
 * Maps a track lane to a row of CM1TRACKLANES. Its composite key is the lane number first and the
 * track id second, and New builds an unsaved lane for a given track through TrackLaneManager's
 * instance factory.
 */
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
	[MapField("TRL_ID", "Id")]
	[TableName("CM1TRACKLANES")]
	public abstract class TrackLane: EditableEntity
	{
		[MapField("TRL_TRACK"), PrimaryKey(1)]
		public abstract int TrackId { get; protected internal set; }

		[PrimaryKey(0), MapField("TRL_NUMBER")]
		public abstract int Number { get; protected internal set; }

		[MapField("TRL_COLOR")]
		public abstract string Color { get; set; }

		/// <summary>
		/// Both key setters are protected internal, so New is how outside code fills them. It reads
		/// track.Id, so track must not be null, and it never inserts the object.
		/// </summary>
		public static TrackLane New(Track track, int number, string color)
		{
			TrackLane obj = TrackLaneManager.Instance.CreateInstance();
			obj.TrackId = track.Id;
			obj.Number = number;
			obj.Color = color;
			return obj;
		}
	}
}
