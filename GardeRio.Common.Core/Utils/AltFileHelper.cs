/*
 * Opens a settings file either of this installation (in the working folder) or of another
 * installation, beside that installation's program file. Called from
 * SettingsManager (SaveTerminal, LoadTerminal, ImportTerminal).
 */
using System.IO;

namespace GardeRio.Common.Core.Utils
{
    public static class AltFileHelper
    {
        /// <summary>
        /// A null exeFile gives this installation's own file; otherwise the file in the folder of
        /// the program exeFile.
        /// </summary>
        private static string GetPath(string fileName, string exeFile)
        {
            return exeFile == null ? fileName : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(exeFile)), fileName);
        }

        public static FileStream OpenFileWrite(string fileName, string exeFile)
        {
            return new FileStream(GetPath(fileName, exeFile), FileMode.Create, FileAccess.Write);
        }

        public static FileStream OpenFileRead(string fileName, string exeFile)
        {
            return new FileStream(GetPath(fileName, exeFile), FileMode.Open, FileAccess.Read);
        }
    }
}
