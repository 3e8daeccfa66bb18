/*
 * Makes the model for a value: Refresh calls CreateModel with Value and publishes the result in
 * Model, a Property that notifies, so a view binds to Model.Value.
 */
using System;
using GardeRio.Common.Core;

namespace GardeRio.Common.UI.Core
{
    public class ModelFactory<T> : IModelFactory
    {
        public T Value { get; set; }

        public Func<T, object> CreateModel { get; set; }

        public Property<object> Model { get; } = new Property<object>();

        public void Refresh()
        {
            Model.Value = CreateModel(Value);
        }
    }
}
