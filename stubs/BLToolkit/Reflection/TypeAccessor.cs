/*
 * Stand-in for BLToolkit's TypeAccessor, written from its callers in GardeRio.RaceManager.Core:
 * CreateInstanceEx builds, once per abstract entity class, a concrete subclass with
 * System.Reflection.Emit, in which every abstract property gets a field, a getter and a setter that
 * goes through EditableObject.SetField (dirty flag and PropertyChanged when the value changes).
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Reflection.Emit;
using BLToolkit.EditableObjects;

namespace BLToolkit.Reflection
{
	public static class TypeAccessor
	{
		static readonly ConcurrentDictionary<Type, Type> _types = new ConcurrentDictionary<Type, Type>();
		/// <summary>Holds every generated class; types are defined in it under lock (Module).</summary>
		internal static readonly ModuleBuilder Module = AssemblyBuilder
			.DefineDynamicAssembly(new AssemblyName("BLToolkit.Generated"), AssemblyBuilderAccess.Run)
			.DefineDynamicModule("BLToolkit.Generated");

		public static object CreateInstanceEx(Type type)
		{
			return Activator.CreateInstance(type.IsAbstract ? _types.GetOrAdd(type, Build) : type, true);
		}

		/// <summary>The class the attributes are on: the abstract class behind a generated one.</summary>
		internal static Type Original(Type type)
		{
			while (type.Assembly.IsDynamic)
				type = type.BaseType;
			return type;
		}

		/// <summary>The accessibility of an override of the given method, made in another assembly.</summary>
		internal static MethodAttributes OverrideAccess(MethodInfo m)
		{
			var access = m.Attributes & MethodAttributes.MemberAccessMask;
			return access == MethodAttributes.FamORAssem ? MethodAttributes.Family : access;
		}

		static Type Build(Type type)
		{
			lock (Module)
			{
				var tb = Module.DefineType("BLToolkit.Generated." + type.Name + "_" + Guid.NewGuid().ToString("N"),
					TypeAttributes.Public | TypeAttributes.Class, type);
				tb.DefineDefaultConstructor(MethodAttributes.Public);
				var setField = typeof(EditableObject).GetMethod("SetField", BindingFlags.Instance | BindingFlags.NonPublic);
				foreach (var prop in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					var getter = prop.GetGetMethod(true);
					var setter = prop.GetSetMethod(true);
					if ((getter == null || !getter.IsAbstract) && (setter == null || !setter.IsAbstract))
						continue;
					var field = tb.DefineField("_" + prop.Name, prop.PropertyType, FieldAttributes.Private);
					if (getter != null)
					{
						var mb = tb.DefineMethod(getter.Name, OverrideAccess(getter) | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.SpecialName,
							prop.PropertyType, Type.EmptyTypes);
						var il = mb.GetILGenerator();
						il.Emit(OpCodes.Ldarg_0);
						il.Emit(OpCodes.Ldfld, field);
						il.Emit(OpCodes.Ret);
						tb.DefineMethodOverride(mb, getter);
					}
					if (setter != null)
					{
						var mb = tb.DefineMethod(setter.Name, OverrideAccess(setter) | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.SpecialName,
							typeof(void), new[] { prop.PropertyType });
						var il = mb.GetILGenerator();
						if (typeof(EditableObject).IsAssignableFrom(type))
						{
							il.Emit(OpCodes.Ldarg_0);
							il.Emit(OpCodes.Ldarg_0);
							il.Emit(OpCodes.Ldflda, field);
							il.Emit(OpCodes.Ldarg_1);
							il.Emit(OpCodes.Ldstr, prop.Name);
							il.Emit(OpCodes.Call, setField.MakeGenericMethod(prop.PropertyType));
						}
						else
						{
							il.Emit(OpCodes.Ldarg_0);
							il.Emit(OpCodes.Ldarg_1);
							il.Emit(OpCodes.Stfld, field);
						}
						il.Emit(OpCodes.Ret);
						tb.DefineMethodOverride(mb, setter);
					}
				}
				return tb.CreateType();
			}
		}
	}

	public static class TypeAccessor<T>
	{
		public static T CreateInstanceEx()
		{
			return (T)TypeAccessor.CreateInstanceEx(typeof(T));
		}
	}
}
