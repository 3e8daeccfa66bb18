/*
 * Maps a rule giving a ToPosition for a stage of a competition; the key on stage and competition
 * allows one rule per stage.
 */
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectModel
{
	[TableName("CM1TRANSRULES")]
	public abstract class TransRule
	{
		[MapField("TRL_STAGE"), PrimaryKey(0)]
		public abstract Stage Stage { get; protected internal set; }
		[MapField("TRL_COMP"), PrimaryKey(1)]
		public abstract int CompId { get; protected internal set; }
		[MapField("TRL_POSITION")]
		public abstract int ToPosition { get; set; }
	}
}
