/*
 * Stand-in for BLToolkit's EditableObject, written from its callers in GardeRio.RaceManager.Core:
 * a dirty flag that a changing property setter raises and AcceptChanges clears, and a PropertyChanged
 * event that the concrete classes built by TypeAccessor raise from their setters.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BLToolkit.EditableObjects
{
	public abstract class EditableObject : INotifyPropertyChanged
	{
		bool _isDirty;

		/// <summary>Set by the mapper while a loaded row fills the object: setters then neither dirty it nor raise.</summary>
		internal bool Loading;

		public virtual event PropertyChangedEventHandler PropertyChanged;

		public bool IsDirty => _isDirty;

		public virtual void AcceptChanges()
		{
			_isDirty = false;
		}

		/// <summary>Body of every setter TypeAccessor generates.</summary>
		protected void SetField<T>(ref T field, T value, string propertyName)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return;
			field = value;
			if (Loading)
				return;
			_isDirty = true;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
