/*
 * Query filters for competition stages by status, stage and competition. Rows loaded for a
 * competition are handed that competition's schema.
 */
using System.Linq;

using BLToolkit.Data.DataProvider;
using BLToolkit.Data.Linq;
using BLToolkit.EditableObjects;

using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
	internal static class CompStageManagerExtended
	{
		public static IQueryable<CompStage> SelectByStatus(
									this IQueryable<CompStage> table, StageStatus status)
		{
			return table.Where(e => e.Status == status);
		}

		public static IQueryable<CompStage> SelectByStage(
								this IQueryable<CompStage> table, Stage stage)
		{
			return table.Where(e => e.Stage == stage);
		}

		public static IQueryable<CompStage> GetFromComp(
										this IQueryable<CompStage> table, Competition comp)
		{	
			// comp.Schema is read once, when this method is called, and the same schema is passed
			// to every row.
			return table.Where(e=> e.CompId == comp.Id).FillSchema(comp.Schema);
		}

		public static IQueryable<CompStage> FillSchema(this IQueryable<CompStage> table, ICompSchema compSchema)
		{
			// Each row's own FillSchema receives the schema together with the row's Stage.
			return table.Select(cs => cs.FillSchema(compSchema, cs.Stage));
		}
	}
}
