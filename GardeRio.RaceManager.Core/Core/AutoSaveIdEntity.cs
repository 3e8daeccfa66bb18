/*
 * Base for id-keyed entities that can write themselves to the database when they become dirty,
 * controlled by the unmapped AutoSave flag.
 */
using System.ComponentModel;
using BLToolkit.Data.Linq;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.Core
{
    public abstract class AutoSaveIdEntity<T> : Entity
        where T : AutoSaveIdEntity<T>
    {
        [MapIgnore]
        public bool AutoSave { get; set; }

        protected AutoSaveIdEntity()
        {
            PropertyChanged += OnPropertyChanged;
        }

        void OnPropertyChanged(object o, PropertyChangedEventArgs e)
        {
            // The row is written only when AutoSave is set, the IsDirty property is the one that
            // changed, and it has become true.
            if (AutoSave)
                if (e.PropertyName == "IsDirty")
                    if (IsDirty)
                    {
                        // AcceptChanges runs first, so the entity is clean again by the time
                        // Update writes it.
                        AcceptChanges();
                        GlobalContext.Instance.DbManager.Update((T)this);
                    }
        }

    }
}
