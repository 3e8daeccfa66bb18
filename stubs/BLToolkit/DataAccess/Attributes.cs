/*
 * Stand-in for BLToolkit's data-access attributes, written from their callers in
 * GardeRio.RaceManager.Core: the table of a class, its key columns in order, the identity column
 * the database assigns, columns an update leaves alone, and the SQL of a DataAccessor method.
 */
using System;

namespace BLToolkit.DataAccess
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class TableNameAttribute : Attribute
	{
		public TableNameAttribute(string name) { Name = name; }
		public string Name { get; }
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class PrimaryKeyAttribute : Attribute
	{
		public PrimaryKeyAttribute(int order) { Order = order; }
		public int Order { get; }
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class IdentityAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class NonUpdatableAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class SqlQueryAttribute : Attribute
	{
		public SqlQueryAttribute(string sqlText) { SqlText = sqlText; }
		public string SqlText { get; }
	}
}
