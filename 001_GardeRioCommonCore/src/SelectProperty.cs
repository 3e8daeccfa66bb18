/*
 * Adds a list of choices to Property, produced on each read by a delegate that the owner assigns.
 */
using System.Collections.Generic;

namespace GardeRio.Common.Core
{
    public class SelectProperty<T> : Property<T>, ISelectProperty
    {
        public GetValuesDelegate<T> GetValues;

        public IEnumerable<T> Values
        {
            get
            {
                // Without a delegate the choices are an empty list; otherwise the delegate runs on
                // every read.
                return GetValues == null ? new List<T>() : GetValues();
            }
        }

        public SelectProperty(bool ignore)
            : base(ignore)
        { }

        public SelectProperty(ValidExp validExt)
            : base(validExt)
        { }

        public SelectProperty(ValidExp validExt, EmptyExp emptyExp)
            : base(validExt, emptyExp)
        { }
    }
}
