/*
 * Stand-in for BLToolkit's DbManager, written from its callers in GardeRio.RaceManager.Core: one
 * SQLite connection (Microsoft.Data.Sqlite with the SQLite3MC build, so Password encrypts), opened on
 * first use over the registered connection string, which is in System.Data.SQLite's form and is
 * translated here. Entities are inserted, updated and deleted by their mapped keys with parameters.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using BLToolkit.Data.DataProvider;
using BLToolkit.Data.Linq;
using BLToolkit.Mapping;
using Microsoft.Data.Sqlite;

namespace BLToolkit.Data
{
	public class OperationExceptionEventArgs : EventArgs
	{
		public OperationExceptionEventArgs(Exception exception) { Exception = exception; }
		public Exception Exception { get; }
	}

	public class DbManager : IDisposable
	{
		static string _connectionString;
		SqliteConnection _connection;
		SqliteTransaction _transaction;
		int _transactionLevel;
		string _commandText;

		static DbManager()
		{
			SQLitePCL.Batteries_V2.Init();
		}

		public static void AddDataProvider(SQLiteDataProvider provider)
		{
		}

		public static void AddConnectionString(string providerName, string configurationString, string connectionString)
		{
			_connectionString = connectionString;
		}

		public string LastQuery { get; private set; }
		public event EventHandler AfterOperation;
		public event EventHandler<OperationExceptionEventArgs> OperationException;

		SqliteConnection Connection
		{
			get
			{
				if (_connection == null)
				{
					var source = new DbConnectionStringBuilder { ConnectionString = _connectionString };
					var builder = new SqliteConnectionStringBuilder { Mode = SqliteOpenMode.ReadWriteCreate };
					if (source.TryGetValue("Data Source", out var dataSource))
						builder.DataSource = Path.GetFullPath((string)dataSource);
					if (source.TryGetValue("Password", out var password))
						builder.Password = (string)password;
					if (source.TryGetValue("Pooling", out var pooling))
						builder.Pooling = bool.Parse((string)pooling);
					if (source.TryGetValue("FailIfMissing", out var failIfMissing) && bool.Parse((string)failIfMissing))
						builder.Mode = SqliteOpenMode.ReadWrite;
					var connection = new SqliteConnection(builder.ConnectionString);
					connection.Open();
					if (source.TryGetValue("Cache Size", out var cacheSize))
						using (var command = connection.CreateCommand())
						{
							command.CommandText = "PRAGMA cache_size = " + int.Parse((string)cacheSize, CultureInfo.InvariantCulture);
							command.ExecuteNonQuery();
						}
					_connection = connection;
				}
				return _connection;
			}
		}

		/// <summary>Runs one command (it may hold several statements) on the connection and its open transaction.</summary>
		internal T Execute<T>(string sql, IEnumerable<KeyValuePair<string, object>> parameters, Func<SqliteCommand, T> run)
		{
			LastQuery = sql;
			try
			{
				using (var command = Connection.CreateCommand())
				{
					command.CommandText = sql;
					command.Transaction = _transaction;
					if (parameters != null)
						foreach (var p in parameters)
							command.Parameters.AddWithValue(p.Key, DbValue.ToDb(p.Value));
					var result = run(command);
					AfterOperation?.Invoke(this, EventArgs.Empty);
					return result;
				}
			}
			catch (Exception e)
			{
				OperationException?.Invoke(this, new OperationExceptionEventArgs(e));
				throw;
			}
		}

		/// <summary>Every row of the mapped class's table, without associations.</summary>
		internal List<object> Select(ObjectMapper mapper)
		{
			return Execute("SELECT * FROM " + mapper.Table, null, command =>
			{
				var rows = new List<object>();
				using (var reader = command.ExecuteReader())
					while (reader.Read())
						rows.Add(mapper.Read(reader));
				return rows;
			});
		}

		internal int InsertValues(ObjectMapper mapper, IEnumerable<KeyValuePair<string, object>> values)
		{
			return InsertValues(mapper, values, "", c => c.ExecuteNonQuery());
		}

		T InsertValues<T>(ObjectMapper mapper, IEnumerable<KeyValuePair<string, object>> values, string tail, Func<SqliteCommand, T> run)
		{
			var parameters = values.Select((v, i) => new KeyValuePair<string, object>("@p" + i, v.Value)).ToList();
			var sql = $"INSERT INTO {mapper.Table} ({string.Join(", ", values.Select(v => v.Key))}) VALUES ({string.Join(", ", parameters.Select(p => p.Key))}){tail}";
			return Execute(sql, parameters, run);
		}

		static IEnumerable<KeyValuePair<string, object>> InsertColumns(ObjectMapper mapper, object obj)
		{
			return mapper.Columns.Where(c => !c.Identity).Select(c => new KeyValuePair<string, object>(c.Column, c.Get(obj))).ToList();
		}

		/// <summary>UPDATE of the given columns of the row with obj's key.</summary>
		internal int UpdateValues(ObjectMapper mapper, object obj, IEnumerable<KeyValuePair<string, object>> values)
		{
			var parameters = new List<KeyValuePair<string, object>>();
			var parameter = AddTo(parameters);
			var set = string.Join(", ", values.Select(v => v.Key + " = " + parameter(v.Value)));
			return Execute($"UPDATE {mapper.Table} SET {set} WHERE {KeyWhere(mapper, obj, parameter)}", parameters, c => c.ExecuteNonQuery());
		}

		/// <summary>Adds a value to the list as the next @pN parameter and gives its name.</summary>
		static Func<object, string> AddTo(List<KeyValuePair<string, object>> parameters)
		{
			return value =>
			{
				parameters.Add(new KeyValuePair<string, object>("@p" + parameters.Count, value));
				return parameters[parameters.Count - 1].Key;
			};
		}

		/// <summary>The row of obj by its key; a class without key columns is matched on all its columns.</summary>
		static string KeyWhere(ObjectMapper mapper, object obj, Func<object, string> parameter)
		{
			return mapper.Keys.Count > 0
				? string.Join(" AND ", mapper.Keys.Select(k => k.Column + " = " + parameter(k.Get(obj))))
				: string.Join(" AND ", mapper.Columns.Select(c => c.Column + " IS " + parameter(c.Get(obj))));
		}

		public int Insert<T>(T obj)
		{
			var mapper = ObjectMapper.Get(obj.GetType());
			return InsertValues(mapper, InsertColumns(mapper, obj));
		}

		/// <summary>Inserts and returns the new row's id as a boxed long.</summary>
		public object InsertWithIdentity<T>(T obj)
		{
			var mapper = ObjectMapper.Get(obj.GetType());
			return InsertValues(mapper, InsertColumns(mapper, obj), "; SELECT last_insert_rowid();", c => c.ExecuteScalar());
		}

		/// <summary>Writes every updatable column; a class whose columns are all keys writes its keys back.</summary>
		public int Update<T>(T obj)
		{
			var mapper = ObjectMapper.Get(obj.GetType());
			var columns = mapper.Columns.Where(c => c.KeyOrder == null && !c.Identity && !c.NonUpdatable).ToList();
			return UpdateValues(mapper, obj, (columns.Count > 0 ? columns : mapper.Keys)
				.Select(c => new KeyValuePair<string, object>(c.Column, c.Get(obj))));
		}

		public int Delete<T>(T obj)
		{
			var mapper = ObjectMapper.Get(obj.GetType());
			var parameters = new List<KeyValuePair<string, object>>();
			var where = KeyWhere(mapper, obj, AddTo(parameters));
			return Execute($"DELETE FROM {mapper.Table} WHERE {where}", parameters, c => c.ExecuteNonQuery());
		}

		public Table<T> GetTable<T>()
		{
			return new Table<T>(this);
		}

		public DbManager SetCommand(string commandText)
		{
			_commandText = commandText;
			return this;
		}

		public int ExecuteNonQuery()
		{
			return Execute(_commandText, null, c => c.ExecuteNonQuery());
		}

		/// <summary>A transaction begun inside another one joins it; the outermost commit writes.</summary>
		public void BeginTransaction()
		{
			if (_transactionLevel++ == 0)
				_transaction = Connection.BeginTransaction();
		}

		public void CommitTransaction()
		{
			if (_transactionLevel > 0 && --_transactionLevel == 0)
				EndTransaction(true);
		}

		public void RollbackTransaction()
		{
			_transactionLevel = 0;
			EndTransaction(false);
		}

		void EndTransaction(bool commit)
		{
			if (_transaction == null)
				return;
			if (commit)
				_transaction.Commit();
			else
				_transaction.Rollback();
			_transaction.Dispose();
			_transaction = null;
		}

		/// <summary>Closes the connection; the next use opens it again.</summary>
		public void Close()
		{
			RollbackTransaction();
			_connection?.Dispose();
			_connection = null;
		}

		public void Dispose()
		{
			Close();
		}
	}
}
