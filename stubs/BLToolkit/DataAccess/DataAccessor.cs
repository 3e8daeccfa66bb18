/*
 * Stand-in for BLToolkit's DataAccessor, written from its callers in GardeRio.RaceManager.Core:
 * CreateInstance builds a concrete subclass (System.Reflection.Emit) in which each abstract
 * [SqlQuery] method runs its SQL, with @parameters named after the method's parameters, on a
 * DbManager over the registered connection string, and returns the first column: the first row's
 * value, or every row's value for a List<T> result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using BLToolkit.Data;
using BLToolkit.Mapping;
using BLToolkit.Reflection;

namespace BLToolkit.DataAccess
{
	public abstract class DataAccessor
	{
		static readonly List<MethodInfo> _methods = new List<MethodInfo>();

		public static T CreateInstance<T>() where T : DataAccessor
		{
			lock (TypeAccessor.Module)
			{
				var tb = TypeAccessor.Module.DefineType("BLToolkit.Generated." + typeof(T).Name + "_" + Guid.NewGuid().ToString("N"),
					TypeAttributes.Public | TypeAttributes.Class, typeof(T));
				tb.DefineDefaultConstructor(MethodAttributes.Public);
				var run = typeof(DataAccessor).GetMethod(nameof(RunQuery), BindingFlags.Instance | BindingFlags.NonPublic);
				foreach (var method in typeof(T).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(m => m.IsAbstract && m.IsDefined(typeof(SqlQueryAttribute), true)))
				{
					var parameters = method.GetParameters();
					var mb = tb.DefineMethod(method.Name, TypeAccessor.OverrideAccess(method) | MethodAttributes.Virtual | MethodAttributes.HideBySig,
						method.ReturnType, parameters.Select(p => p.ParameterType).ToArray());
					var il = mb.GetILGenerator();
					il.Emit(OpCodes.Ldarg_0);
					il.Emit(OpCodes.Ldc_I4, _methods.Count);
					il.Emit(OpCodes.Ldc_I4, parameters.Length);
					il.Emit(OpCodes.Newarr, typeof(object));
					for (int i = 0; i < parameters.Length; i++)
					{
						il.Emit(OpCodes.Dup);
						il.Emit(OpCodes.Ldc_I4, i);
						il.Emit(OpCodes.Ldarg, (short)(i + 1));
						if (parameters[i].ParameterType.IsValueType)
							il.Emit(OpCodes.Box, parameters[i].ParameterType);
						il.Emit(OpCodes.Stelem_Ref);
					}
					il.Emit(OpCodes.Call, run);
					il.Emit(OpCodes.Unbox_Any, method.ReturnType);
					il.Emit(OpCodes.Ret);
					tb.DefineMethodOverride(mb, method);
					_methods.Add(method);
				}
				return (T)Activator.CreateInstance(tb.CreateType());
			}
		}

		/// <summary>Body of every method CreateInstance generates.</summary>
		protected object RunQuery(int index, object[] args)
		{
			MethodInfo method;
			lock (TypeAccessor.Module)
				method = _methods[index];
			var sql = method.GetCustomAttribute<SqlQueryAttribute>(true).SqlText;
			var parameters = method.GetParameters().Select((p, i) => new KeyValuePair<string, object>("@" + p.Name, args[i])).ToList();
			var type = method.ReturnType;
			using (var dbManager = new DbManager())
			{
				// Only the first column of each row is converted to the item type, so a list of
				// entity objects cannot be filled here. BLToolkit instead maps each row onto an
				// object of the list's item type.
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					var list = (IList)Activator.CreateInstance(type);
					var itemType = type.GetGenericArguments()[0];
					dbManager.Execute(sql, parameters, command =>
					{
						using (var reader = command.ExecuteReader())
							while (reader.Read())
								list.Add(DbValue.FromDb(reader.GetValue(0), itemType));
						return list;
					});
					return list;
				}
				return DbValue.FromDb(dbManager.Execute(sql, parameters, command => command.ExecuteScalar()), type);
			}
		}
	}
}
