/*
 * Untyped view of a selectable property: its value, validity, emptiness and the values to choose
 * from.
 */
using System.Collections.Generic;

namespace GardeRio.Common.Core
{
    public interface ISelectProperty
    {
        object Value { get; set; }
        bool Valid { get; }
        bool Empty { get; }
        IEnumerable<object> Values { get; }
    }
}
