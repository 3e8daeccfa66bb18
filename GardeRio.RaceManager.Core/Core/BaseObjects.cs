/*
 * Base classes for editable records that send change notifications, including one for the IsDirty
 * flag, and copy or clone themselves through BLToolkit mapping. The AutoSave variant writes itself
 * to the database once it turns dirty.
 */
using System.ComponentModel;

using BLToolkit.Data.Linq;
using BLToolkit.EditableObjects;
using BLToolkit.Mapping;
using BLToolkit.Reflection;

namespace GardeRio.RaceManager.Core.Core
{
	public abstract class EditableEntity : EditableObject
	{
		/// <summary>
		/// Starting with an empty handler lets the event be raised without a null check when nobody
		/// has subscribed.
		/// </summary>
		public override event PropertyChangedEventHandler PropertyChanged = delegate { };

		protected EditableEntity()
		{
			base.PropertyChanged += OnPropertyChanged;
		}

		public override void AcceptChanges()
		{
			base.AcceptChanges();
			PropertyChanged(this, new PropertyChangedEventArgs("IsDirty"));
		}

		public virtual EditableEntity CopyTo(EditableEntity obj)
		{
			Map.ObjectToObject(this, obj);
			return obj;
		}

		public virtual EditableEntity Clone()
		{
			var e = (EditableEntity)TypeAccessor.CreateInstanceEx(this.GetType());
			CopyTo(e);
			return e;
		}

		void OnPropertyChanged(object o, PropertyChangedEventArgs e)
		{
			PropertyChanged(this, e);
			PropertyChanged(this, new PropertyChangedEventArgs("IsDirty"));
		}
	}

	public abstract class AutoSaveEntity<T> : EditableEntity where T : AutoSaveEntity<T>
	{
		[MapIgnore]
		public bool AutoSave { get; set; }

		protected AutoSaveEntity()
		{
			PropertyChanged += OnPropertyChanged;
		}

		/// <summary>
		/// Updates only when AutoSave is on, the notice is for IsDirty and the record is dirty, so
		/// the IsDirty notice from AcceptChanges, where the flag is false, never causes a write.
		/// </summary>
		void OnPropertyChanged(object o, PropertyChangedEventArgs e)
		{
			if (AutoSave && e.PropertyName == "IsDirty" && IsDirty)
				GlobalContext.Instance.DbManager.Update((T)this);
		}
	}
}
