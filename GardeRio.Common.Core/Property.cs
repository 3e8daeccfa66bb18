/*
 * Wraps a single value and tells listeners when it changes, through typed events around the
 * assignment and through INotifyPropertyChanged for binding to Value, Valid and Empty. Valid and
 * Empty come from delegates given at construction, which default to always valid and never empty.
 * The ignore flag makes every assignment notify, even when the new value is equal to the old one.
 */
using System.ComponentModel;

namespace GardeRio.Common.Core
{
    public class Property<T> : INotifyPropertyChanged
    {
        #region Делегаты

        public delegate bool ValidExp(T item);
        public delegate bool EmptyExp(T item);

        #endregion

        #region Событиэ

        public event PropertyChangedEventHandler PropertyChanged;

        public delegate void ValueChangedEventHandler(T value);
        public event ValueChangedEventHandler ValueChanged;

        public event ValueChangedEventHandler AfterValueChanged;
        public event ValueChangedEventHandler ValidValueChanged;
        #endregion

        #region Свойства

        private readonly ValidExp _validExp;
        private readonly EmptyExp _emptyExp;
        private readonly bool _ignore;
        private readonly PropertyChangedEventArgs _propValueArgs = new PropertyChangedEventArgs("Value");
        private readonly PropertyChangedEventArgs _propValidArgs = new PropertyChangedEventArgs("Valid");
        private readonly PropertyChangedEventArgs _propEmptyArgs = new PropertyChangedEventArgs("Empty");

        private T _value;
        public T Value
        {
            get { return _value; }
            set
            {
                // Equal values are skipped unless ignore was set; a null value always passes
                // through and notifies.
                if (!_ignore && value != null && value.Equals(_value))
                    return;
                // Raised before the field changes, so handlers can still read the old Value; for
                // reference types it is skipped while the old value is null, as on the first
                // assignment.
                if (ValueChanged != null && _value != null)
                    ValueChanged(value);
                _value = value;
                if (AfterValueChanged != null)
                    AfterValueChanged(value); // Отсрочка уведомления после переназначения 
                // Raised only when the new value passes the validator.
                if (ValidValueChanged != null && Valid)
                    ValidValueChanged(value); // Отсрочка уведомление о валидообразном значении
                if (PropertyChanged != null)
                    PropertyChanged(this, _propValueArgs);
                if (PropertyChanged != null)
                    PropertyChanged(this, _propValidArgs);
                if (PropertyChanged != null)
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

        public Property()
        {
            // By default every value is valid and none is empty.
            _validExp = x => true;
            _emptyExp = x => false;
        }

        public Property(bool ignore)
        {
            _ignore = ignore;
            _validExp = x => true;
            _emptyExp = x => false;
        }

        public Property(ValidExp validExp)
        {
            _validExp = validExp;
            _emptyExp = x => false;
        }

        public Property(ValidExp validExp, EmptyExp emptyExp)
        {
            _validExp = validExp;
            _emptyExp = emptyExp;
        }

        /// <summary>
        /// Принудительное обновление всех привязок
        /// </summary>
        public void Refresh()
        {
            // Re-raises the current value without changing it; ValidValueChanged and the Empty
            // notification are not raised here.
            if (ValueChanged != null)
                ValueChanged(Value);
            if (AfterValueChanged != null)
                AfterValueChanged(Value);
            if (PropertyChanged == null) return;
            PropertyChanged(this, _propValueArgs);
            // обновление IsValid, иначе SelectProperty не всегда корректно работает
            PropertyChanged(this, _propValidArgs);
        }

        public void SetObjectValue(object objectValue)
        {
            // Values of another type, and null, are ignored without error.
            if (objectValue is T)
                Value = (T) objectValue;
        }

    }
}
