/*
 * Base for records with a database-generated integer Id. It has the same notification, copy and
 * clone behaviour as EditableEntity, and it hashes by Id.
 */
using System.ComponentModel;
using BLToolkit.DataAccess;
using BLToolkit.EditableObjects;
using BLToolkit.Mapping;
using BLToolkit.Reflection;

namespace GardeRio.RaceManager.Core.Core
{
	public abstract class Entity : EditableObject
	{
		/// <summary>
		/// The database assigns the key on insert, and the key is never written back during an
		/// update.
		/// </summary>
		[PrimaryKey(0), NonUpdatable, Identity]
		public abstract int Id { get; protected internal set; }

		[MapIgnore]
		public bool AutoSave { get; set; }

		public override event PropertyChangedEventHandler PropertyChanged = delegate { };

		protected Entity()
		{
			base.PropertyChanged += OnPropertyChanged;
		}

		public override void AcceptChanges()
		{
			base.AcceptChanges();
			PropertyChanged(this, new PropertyChangedEventArgs("IsDirty"));
		}

		public virtual Entity CopyTo(Entity obj)
		{
			Map.ObjectToObject(this, obj);
			return obj;
		}

		public virtual Entity Clone()
		{
			var e = (Entity)TypeAccessor.CreateInstanceEx(this.GetType());
			CopyTo(e);
			return e;
		}

		public override int GetHashCode()
		{
			// Records with equal Id hash alike, and every record whose Id is still 0 shares one
			// hash.
			return Id;
		}

		void OnPropertyChanged(object o, PropertyChangedEventArgs e)
		{
			PropertyChanged(this, e);
			PropertyChanged(this, new PropertyChangedEventArgs("IsDirty"));
		}
	}
}
