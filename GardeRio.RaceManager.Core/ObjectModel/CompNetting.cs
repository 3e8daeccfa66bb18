/*
 * Maps the link between a netting and a competition, keyed by both ids.
 */
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectModel
{
	[TableName("CM1COMPNETTINGS")]
	public abstract class CompNetting : EditableEntity
	{
		[PrimaryKey(0), MapField("CNT_NETTING")]
		public abstract int NettingId { get; protected internal set; }

		[PrimaryKey(1), MapField("CNT_COMP")]
		public abstract int CompId { get; protected internal set; }

		public INetting Netting { get; set; }
		
		public static CompNetting New()
		{
			// Created through the manager because the class is abstract.
			return ObjectManager.CompNettingManager.Instance.CreateInstance();
		}
	}
}
