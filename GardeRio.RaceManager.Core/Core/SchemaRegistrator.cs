/*
 * Holds a shared registry of competition schemas keyed by number, and builds the order in which
 * racers change tracks: rising odd numbers, then falling even ones.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace GardeRio.RaceManager.Core.Core
{
    public static class SchemaRegistrator
    {
        static SchemaRegistrator()
        {
            Schemas = new Dictionary<int, ICompSchema>();
        }

        public static Dictionary<int, ICompSchema> Schemas { get; set; }

        /// <summary>
        /// For 4 tracks gives 1,3,4,2; for 5 gives 1,3,5,4,2; for 0 gives an empty list.
        /// </summary>
        public static IList<int> GetTransRule(int trackCount)
        {
            var ret = new int[trackCount];
            var i = 0;
            var j = 1;
            while (i < (trackCount / 2) + trackCount % 2)
            {
                ret[i] = j;
                ++i;
                j += 2;
            }
            if (trackCount % 2 == 1)
                j -= 2;
            --j;
            while (i < trackCount)
            {
                ret[i] = j;
                ++i;
                j -= 2;
            }
            return ret;
        }
    }
}
