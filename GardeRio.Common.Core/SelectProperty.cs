/*
 * Adds a list of choices to Property, produced on each read by a delegate that the owner assigns.
 */
using System.Collections.Generic;
using System.Linq;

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

        // The untyped view of ISelectProperty: a value of another type is ignored, as in
        // SetObjectValue.
        object ISelectProperty.Value
        {
            get { return Value; }
            set { SetObjectValue(value); }
        }

        IEnumerable<object> ISelectProperty.Values
        {
            get { return Values.Cast<object>(); }
        }

        public SelectProperty(bool ignore)
            : base(ignore)
        { }

        public SelectProperty(ValidExp validExp)
            : base(validExp)
        { }

        public SelectProperty(ValidExp validExp, EmptyExp emptyExp)
            : base(validExp, emptyExp)
        { }
    }
}
