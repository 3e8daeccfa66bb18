/*
 * Custom entry point that installs an assembly resolver before starting the WPF application, so
 * dependencies not found on disk are loaded from resources embedded in this executable. A resource
 * name is the assembly's simple name plus ".dll", prefixed by the culture folder for satellite
 * assemblies. System.Data.SQLite is written to a file and loaded from there; other assemblies load
 * from bytes in memory.
 */
using System;
using System.Windows;
using System.IO;
using System.Reflection;
using System.Globalization;

namespace GardeRio.RaceManager.RefereeLiteUI
{
    public class Program
    {
        [STAThread]
        public static void Main()
        {
            // Registered before App.Main so that assemblies needed by App's constructor can
            // already be resolved.
            AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
            App.Main();
        }

        public static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = new AssemblyName(args.Name);
            string path = assemblyName.Name + ".dll";
            // A request for Foo with culture ru looks for the resource "ru\Foo.dll", and a neutral
            // request looks for "Foo.dll".
            if (assemblyName.CultureInfo.Equals(CultureInfo.InvariantCulture) == false)
            {
                path = String.Format(@"{0}\{1}", assemblyName.CultureInfo, path);
            }
            using (Stream stream = executingAssembly.GetManifestResourceStream(path))
            {
                // Returning null tells the runtime that this resolver cannot supply the assembly.
                if (stream == null)
                    return null;

                var assemblyRawBytes = new byte[stream.Length];
                stream.Read(assemblyRawBytes, 0, assemblyRawBytes.Length);

                if (path == "System.Data.SQLite.dll")
                {
                    // The file is created under the resource name relative to the current
                    // directory and is loaded by path instead of from bytes.
                    var fi = new FileInfo(path);
                    using (var writer = fi.OpenWrite())
                    {
                        writer.Write(assemblyRawBytes, 0, assemblyRawBytes.Length);
                    }
                    return Assembly.LoadFrom(fi.Name);
                }

                return Assembly.Load(assemblyRawBytes);
            }
        }
    }
}
