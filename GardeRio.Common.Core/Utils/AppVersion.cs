/*
 * Holds a three-part version number, prints it as dotted text, and decides whether two versions
 * match.
 */
using System;

namespace GardeRio.Common.Core.Utils
{
    public class AppVersion
    {
        public ushort MainVersion { get; private set; }
        public ushort StatVersion { get; private set; }
        public ushort Build { get; private set; }

        public AppVersion(ushort mainVersion, ushort statVersion, ushort build)
        {
            MainVersion = mainVersion;
            StatVersion = statVersion;
            Build = build;
        }

        public override string ToString()
        {
            return String.Format("{0}.{1}.{2}", MainVersion, StatVersion, Build);
        }

        /// <summary>
        /// Matches on the first two parts only and returns false if either side is null; 1.2.3 and
        /// 1.2.7 match, while 1.3.0 and 1.2.0 do not.
        /// </summary>
        public static bool Compare(AppVersion v1, AppVersion v2)
        {
            if (v1 == null || v2 == null)
                return false;
            return (v1.MainVersion == v2.MainVersion) && (v1.StatVersion == v2.StatVersion);
        }
    }
}
