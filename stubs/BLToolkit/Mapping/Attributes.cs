/*
 * Stand-in for BLToolkit's mapping attributes, written from their callers in
 * GardeRio.RaceManager.Core: column names ([MapField] on a member, or on the class for an inherited
 * member), members left out ([MapIgnore]), the stored value of an enum member ([MapValue]) and
 * one-level associations by comma-separated keys ([Association]).
 */
using System;

namespace BLToolkit.Mapping
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
	public sealed class MapFieldAttribute : Attribute
	{
		public MapFieldAttribute(string mapName) { MapName = mapName; }
		public MapFieldAttribute(string mapName, string origName) { MapName = mapName; OrigName = origName; }
		public string MapName { get; }
		public string OrigName { get; }
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class MapIgnoreAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class MapValueAttribute : Attribute
	{
		public MapValueAttribute(object value) { Value = value; }
		public object Value { get; }
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class AssociationAttribute : Attribute
	{
		public string ThisKey { get; set; }
		public string OtherKey { get; set; }
	}
}
