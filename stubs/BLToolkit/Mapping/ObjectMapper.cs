/*
 * Part of the stand-in for BLToolkit, written from its callers in GardeRio.RaceManager.Core: the
 * mapping of one entity class read from its attributes (table, columns, keys, associations) and the
 * conversion of values to and from SQLite (enum as its MapValue, bool as 0/1, DateTime as text,
 * TimeSpan as fixed-width text that sorts in time order).
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BLToolkit.DataAccess;
using BLToolkit.EditableObjects;
using BLToolkit.Reflection;

namespace BLToolkit.Mapping
{
	internal sealed class MemberMapper
	{
		public PropertyInfo Property;
		public string Column;
		public int? KeyOrder;
		public bool Identity;
		public bool NonUpdatable;
		public string Name => Property.Name;
		public Type Type => Property.PropertyType;
		public object Get(object obj) => Property.GetValue(obj);
		public void Set(object obj, object value) => Property.SetValue(obj, value);
	}

	internal sealed class AssociationMapper
	{
		public MemberInfo Member;
		public Type OtherType;
		public string[] ThisKey;
		public string[] OtherKey;

		public void Set(object obj, object value)
		{
			if (Member is FieldInfo f)
				f.SetValue(obj, value);
			else
				((PropertyInfo)Member).SetValue(obj, value);
		}

		/// <summary>The key values joined into one text, null when one of them is null.</summary>
		public static string KeyOf(object obj, string[] members)
		{
			var mapper = ObjectMapper.Get(obj.GetType());
			var values = members.Select(n => mapper.Member(n).Get(obj)).ToArray();
			return values.Any(v => v == null) ? null : string.Join("\u0001", values);
		}
	}

	internal sealed class ObjectMapper
	{
		static readonly ConcurrentDictionary<Type, ObjectMapper> _mappers = new ConcurrentDictionary<Type, ObjectMapper>();

		public readonly Type Type;
		public readonly string Table;
		public readonly List<MemberMapper> Columns = new List<MemberMapper>();
		public readonly List<MemberMapper> Keys;
		public readonly List<AssociationMapper> Associations = new List<AssociationMapper>();
		readonly Dictionary<string, MemberMapper> _byColumn = new Dictionary<string, MemberMapper>(StringComparer.OrdinalIgnoreCase);

		public static ObjectMapper Get(Type type) => _mappers.GetOrAdd(TypeAccessor.Original(type), t => new ObjectMapper(t));

		ObjectMapper(Type type)
		{
			Type = type;
			Table = type.GetCustomAttribute<TableNameAttribute>(true)?.Name ?? type.Name;
			var classFields = type.GetCustomAttributes<MapFieldAttribute>(true).Where(a => a.OrigName != null).ToList();
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (var prop in type.GetProperties(all))
			{
				if (AddAssociation(prop, prop.PropertyType) || prop.IsDefined(typeof(MapIgnoreAttribute), true)
					|| !IsScalar(prop.PropertyType) || prop.GetGetMethod(true) == null || prop.GetSetMethod(true) == null
					|| Columns.Any(c => c.Name == prop.Name))
					continue;
				var member = new MemberMapper
				{
					Property = prop,
					Column = prop.GetCustomAttribute<MapFieldAttribute>(true)?.MapName
						?? classFields.FirstOrDefault(a => a.OrigName == prop.Name)?.MapName ?? prop.Name,
					KeyOrder = prop.GetCustomAttribute<PrimaryKeyAttribute>(true)?.Order,
					Identity = prop.IsDefined(typeof(IdentityAttribute), true),
					NonUpdatable = prop.IsDefined(typeof(NonUpdatableAttribute), true),
				};
				Columns.Add(member);
				_byColumn[member.Column] = member;
			}
			foreach (var field in type.GetFields(all))
				AddAssociation(field, field.FieldType);
			Keys = Columns.Where(c => c.KeyOrder != null).OrderBy(c => c.KeyOrder).ToList();
		}

		/// <summary>Records the member's association, if it has one, and tells whether it had.</summary>
		bool AddAssociation(MemberInfo member, Type otherType)
		{
			var a = member.GetCustomAttribute<AssociationAttribute>(true);
			if (a == null)
				return false;
			Associations.Add(new AssociationMapper
			{
				Member = member,
				OtherType = otherType,
				ThisKey = a.ThisKey.Split(',').Select(s => s.Trim()).ToArray(),
				OtherKey = a.OtherKey.Split(',').Select(s => s.Trim()).ToArray(),
			});
			return true;
		}

		static bool IsScalar(Type t)
		{
			t = Nullable.GetUnderlyingType(t) ?? t;
			// Properties of other types, such as Guid or byte[], are not mapped as columns in this
			// stub, whereas BLToolkit maps them.
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(TimeSpan);
		}

		public MemberMapper Member(string name) => Columns.FirstOrDefault(c => c.Name == name)
			?? throw new InvalidOperationException($"{Type.Name}.{name} is not a mapped column.");

		/// <summary>An object filled from the current row: clean, and nothing raised while filling.</summary>
		public object Read(IDataRecord record)
		{
			var obj = TypeAccessor.CreateInstanceEx(Type);
			var editable = obj as EditableObject;
			if (editable != null)
				editable.Loading = true;
			for (int i = 0; i < record.FieldCount; i++)
				if (_byColumn.TryGetValue(record.GetName(i), out var member))
					member.Set(obj, DbValue.FromDb(record.GetValue(i), member.Type));
			if (editable != null)
				editable.Loading = false;
			return obj;
		}
	}

	internal static class DbValue
	{
		const string DateFormat = "yyyy-MM-dd HH:mm:ss.fffffff";
		const string TimeFormat = @"dd\.hh\:mm\:ss\.fffffff";

		public static object ToDb(object value)
		{
			switch (value)
			{
				case null:
					return DBNull.Value;
				case Enum e:
					return e.GetType().GetField(e.ToString())?.GetCustomAttribute<MapValueAttribute>()?.Value ?? Convert.ToInt64(e);
				case bool b:
					return b ? 1L : 0L;
				case TimeSpan ts:
					return (ts < TimeSpan.Zero ? "-" : "") + ts.ToString(TimeFormat, CultureInfo.InvariantCulture);
				case DateTime dt:
					return dt.ToString(DateFormat, CultureInfo.InvariantCulture);
				default:
					return value;
			}
		}

		public static object FromDb(object value, Type type)
		{
			if (value == null || value is DBNull)
				return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
			var t = Nullable.GetUnderlyingType(type) ?? type;
			var text = Convert.ToString(value, CultureInfo.InvariantCulture);
			if (t.IsEnum)
			{
				var field = t.GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f =>
					Convert.ToString(f.GetCustomAttribute<MapValueAttribute>()?.Value, CultureInfo.InvariantCulture) == text);
				return field != null ? field.GetValue(null) : Enum.ToObject(t, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			if (t == typeof(bool))
				return value is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToInt64(value) != 0;
			if (t == typeof(TimeSpan))
				return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
			if (t == typeof(DateTime))
				return DateTime.Parse(text, CultureInfo.InvariantCulture);
			return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
		}
	}
}
