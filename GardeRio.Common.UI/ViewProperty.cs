/*
 * A Property with actions keyed by TE, filled by a collection initializer
 * ({ {ChampAddRacer.Add, AddRacerFunc} }); as a command, its parameter is the key (a TE, e.g.
 * {x:Static} in XAML) and executing it runs that key's action with the property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using GardeRio.Common.Core;

namespace GardeRio.Common.UI
{
    public class ViewProperty<T, TE> : Property<T>, ICommand, IEnumerable
    {
        private readonly Dictionary<TE, Action<Property<T>>> _actions = new Dictionary<TE, Action<Property<T>>>();

        public void Add(TE key, Action<Property<T>> action)
        {
            _actions.Add(key, action);
        }

        public IEnumerator GetEnumerator()
        {
            return _actions.GetEnumerator();
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _actions[(TE)parameter](this);
        }
    }
}
