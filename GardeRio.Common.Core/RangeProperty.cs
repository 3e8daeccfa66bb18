/*
 * Pairs a value with a Maximum; both notify bound views when they change. It uses the same
 * validation and emptiness delegates as Property but has no ignore flag and no after-change or
 * valid-value events. Maximum is only stored and announced; the Value setter does not compare the
 * value against it.
 */
using System.ComponentModel;

namespace GardeRio.Common.Core
{
    public class RangeProperty<T> : INotifyPropertyChanged
    {
        #region Делегаты

        public delegate bool ValidExp(T item);
        public delegate bool EmptyExp(T item);

        #endregion

        #region Событиэ

        public event PropertyChangedEventHandler PropertyChanged;

        public delegate void ValueChangedEventHandler(T value);
        public event ValueChangedEventHandler ValueChanged;

        #endregion

        #region Свойства

        private readonly ValidExp _validExp;
        private readonly EmptyExp _emptyExp;
        private readonly PropertyChangedEventArgs _propValueArgs = new PropertyChangedEventArgs("Value");
        private readonly PropertyChangedEventArgs _propValidArgs = new PropertyChangedEventArgs("Valid");
        private readonly PropertyChangedEventArgs _propEmptyArgs = new PropertyChangedEventArgs("Empty");
        private readonly PropertyChangedEventArgs _propMaximumArgs = new PropertyChangedEventArgs("Maximum");

        private T _maximum;
        public T Maximum
        {
            get { return _maximum; }
            set
            {
                if (value != null && value.Equals(_maximum))
                    return;
                _maximum = value;
                if (PropertyChanged == null) return;
                PropertyChanged(this, _propMaximumArgs);
            }
        }

        private T _value;
        public T Value
        {
            get { return _value; }
            set
            {
                // Equal values are skipped; null always notifies.
                if (value != null && value.Equals(_value))
                    return;
                // Raised before the assignment, and only when the old value is not null.
                if (ValueChanged != null && _value != null)
                    ValueChanged(value);
                _value = value;
                if (PropertyChanged == null) return;
                PropertyChanged(this, _propValueArgs);
                // Valid and Empty are announced again because both are computed from Value.
                PropertyChanged(this, _propValidArgs);
                PropertyChanged(this, _propEmptyArgs);
            }
        }

        public bool Valid
        {
            get { return _validExp(_value); }
        }

        public bool Empty
        {
            get { return _emptyExp(_value); }
        }

        #endregion

        public RangeProperty(ValidExp validExp = null, EmptyExp emptyExp = null)
        {
            // Missing delegates default to always valid and never empty, so Valid and Empty never
            // call a null delegate.
            _validExp = validExp ?? (v => true);
            _emptyExp = emptyExp ?? (v => false);
        }
    }
}
