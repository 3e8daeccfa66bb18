/*
 * Stand-in for BLToolkit's LINQ table, written from its callers in GardeRio.RaceManager.Core: an
 * IQueryable that reads the table's rows, fills their association members one level deep and runs
 * the query over them in memory (LINQ to objects). Delete(), Value(..).Insert() and Set(..).Update()
 * become parameterized SQL by primary key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using BLToolkit.Mapping;

namespace BLToolkit.Data.Linq
{
	internal interface ITable
	{
		DbManager DbManager { get; }
		IQueryable Rows();
	}

	public class Table<T> : IQueryable<T>, IQueryProvider, ITable
	{
		internal Table(DbManager dbManager)
		{
			DbManager = dbManager;
		}

		internal DbManager DbManager { get; }
		DbManager ITable.DbManager => DbManager;

		public Type ElementType => typeof(T);
		public Expression Expression => Expression.Constant(this);
		public IQueryProvider Provider => this;

		public IEnumerator<T> GetEnumerator() => Load().GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		IQueryable ITable.Rows() => Load().AsQueryable();

		/// <summary>
		/// Every query reads all rows of the table, and of each associated table, and filters them
		/// in memory. BLToolkit instead translates the LINQ query into SQL that the database runs.
		/// </summary>
		List<T> Load()
		{
			var rows = DbManager.Select(ObjectMapper.Get(typeof(T)));
			foreach (var association in ObjectMapper.Get(typeof(T)).Associations)
			{
				var others = new Dictionary<string, object>();
				foreach (var other in DbManager.Select(ObjectMapper.Get(association.OtherType)))
				{
					var key = AssociationMapper.KeyOf(other, association.OtherKey);
					if (key != null)
						others.TryAdd(key, other);
				}
				foreach (var row in rows)
				{
					var key = AssociationMapper.KeyOf(row, association.ThisKey);
					if (key != null && others.TryGetValue(key, out var other))
						association.Set(row, other);
				}
			}
			return rows.Cast<T>().ToList();
		}

		IQueryable<TElement> IQueryProvider.CreateQuery<TElement>(Expression expression) => new Query<TElement>(this, expression);

		IQueryable IQueryProvider.CreateQuery(Expression expression) =>
			(IQueryable)Activator.CreateInstance(typeof(Query<>).MakeGenericType(expression.Type.GetGenericArguments()[0]), this, expression);

		/// <summary>The query with every table in it replaced by its rows in memory, run as LINQ to objects.</summary>
		TResult IQueryProvider.Execute<TResult>(Expression expression) =>
			((IQueryProvider)Enumerable.Empty<T>().AsQueryable()).Execute<TResult>(new RowsVisitor().Visit(expression));

		object IQueryProvider.Execute(Expression expression) =>
			((IQueryProvider)Enumerable.Empty<T>().AsQueryable()).Execute(new RowsVisitor().Visit(expression));

		public IValueInsertable<T> Value<TV>(Expression<Func<T, TV>> field, TV value) => new ValueInsertable<T>(this).Value(field, value);
	}

	sealed class RowsVisitor : ExpressionVisitor
	{
		protected override Expression VisitConstant(ConstantExpression node) => node.Value is ITable table
			? Expression.Constant(table.Rows(), typeof(IQueryable<>).MakeGenericType(((IQueryable)table).ElementType))
			: node;
	}

	sealed class Query<T> : IOrderedQueryable<T>
	{
		public Query(IQueryProvider provider, Expression expression)
		{
			Provider = provider;
			Expression = expression;
		}

		public Type ElementType => typeof(T);
		public Expression Expression { get; }
		public IQueryProvider Provider { get; }
		public IEnumerator<T> GetEnumerator() => Provider.Execute<IEnumerable<T>>(Expression).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public interface IValueInsertable<T>
	{
		IValueInsertable<T> Value<TV>(Expression<Func<T, TV>> field, TV value);
		int Insert();
	}

	sealed class ValueInsertable<T> : IValueInsertable<T>
	{
		readonly Table<T> _table;
		readonly List<KeyValuePair<string, object>> _values = new List<KeyValuePair<string, object>>();

		public ValueInsertable(Table<T> table)
		{
			_table = table;
		}

		public IValueInsertable<T> Value<TV>(Expression<Func<T, TV>> field, TV value)
		{
			_values.Add(new KeyValuePair<string, object>(LinqExtensions.Column<T>(field).Column, value));
			return this;
		}

		public int Insert() => _table.DbManager.InsertValues(ObjectMapper.Get(typeof(T)), _values);
	}

	public interface IUpdatable<T>
	{
		int Update();
	}

	sealed class Updatable<T> : IUpdatable<T>
	{
		readonly IQueryable<T> _source;
		readonly MemberMapper _column;
		readonly Func<T, object> _value;

		public Updatable(IQueryable<T> source, MemberMapper column, Func<T, object> value)
		{
			_source = source;
			_column = column;
			_value = value;
		}

		public int Update()
		{
			// Each selected row is fetched and updated by its key in its own statement. BLToolkit
			// instead sends a single UPDATE carrying the query's condition.
			var mapper = ObjectMapper.Get(typeof(T));
			var dbManager = ((ITable)_source.Provider).DbManager;
			return _source.ToList().Sum(row => dbManager.UpdateValues(mapper, row,
				new[] { new KeyValuePair<string, object>(_column.Column, _value(row)) }));
		}
	}

	public static class LinqExtensions
	{
		/// <summary>Deletes the rows the query selects, each by its primary key.</summary>
		public static int Delete<T>(this IQueryable<T> source)
		{
			// The selected rows are fetched and then deleted one statement per row by key.
			// BLToolkit instead sends a single DELETE carrying the query's condition.
			var dbManager = ((ITable)source.Provider).DbManager;
			return source.ToList().Sum(row => dbManager.Delete(row));
		}

		public static IUpdatable<T> Set<T, TV>(this IQueryable<T> source, Expression<Func<T, TV>> extract, Expression<Func<T, TV>> update)
		{
			var value = update.Compile();
			return new Updatable<T>(source, Column<T>(extract), row => value(row));
		}

		internal static MemberMapper Column<T>(LambdaExpression field)
		{
			var body = field.Body is UnaryExpression u ? u.Operand : field.Body;
			return ObjectMapper.Get(typeof(T)).Member(((MemberExpression)body).Member.Name);
		}
	}
}
