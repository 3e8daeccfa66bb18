/*
 * Stand-in for BLToolkit's SQLiteDataProvider, written from its callers in
 * GardeRio.RaceManager.Core: registered once; DbManager always speaks SQLite.
 */
namespace BLToolkit.Data.DataProvider
{
	public sealed class SQLiteDataProvider
	{
	}
}
