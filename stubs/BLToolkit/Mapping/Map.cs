/*
 * Stand-in for BLToolkit's Map, written from its callers in GardeRio.RaceManager.Core: copies the
 * mapped columns of one object onto another through their setters.
 */
namespace BLToolkit.Mapping
{
	public static class Map
	{
		public static void ObjectToObject(object source, object dest)
		{
			var destMapper = ObjectMapper.Get(dest.GetType());
			foreach (var column in ObjectMapper.Get(source.GetType()).Columns)
				destMapper.Member(column.Name).Set(dest, column.Get(source));
		}
	}
}
