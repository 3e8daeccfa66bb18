/*
 * Base for rows joining two entities: FrsId and ScnId form the composite key and resolve to
 * FrsEntity and ScnEntity, while change events are relayed so listeners also hear IsDirty.
 */
using BLToolkit.EditableObjects;
using System.ComponentModel;
using BLToolkit.DataAccess;
using BLToolkit.Mapping;

namespace GardeRio.RaceManager.Core.Core
{
	public abstract class JoinEntitys<TF, TS> : EditableObject, IJoinEntitys
		where TF : Entity
		where TS : Entity
	{
		[Association(ThisKey = "FrsId", OtherKey = "Id")]
		public TF FrsEntity;

		[Association(ThisKey = "ScnId", OtherKey = "Id")]
		public TS ScnEntity;

		#region EditableObject Members

		private PropertyChangedEventHandler _propertyChanged;
		public override event PropertyChangedEventHandler PropertyChanged
		{
			add { _propertyChanged += value; }
			remove { _propertyChanged -= value; }
		}
		protected JoinEntitys()
		{
			base.PropertyChanged += OnPropertyChanged;
		}
		public override void AcceptChanges()
		{
			base.AcceptChanges();
			// Raising IsDirty after accepting changes lets listeners see the dirty flag cleared.
			if (_propertyChanged != null)
			{
				_propertyChanged(this, new PropertyChangedEventArgs("IsDirty"));
			}
		}

		void OnPropertyChanged(object o, PropertyChangedEventArgs e)
		{
			if (_propertyChanged != null)
			{
				// Any other property change may also change the dirty state, so IsDirty is
				// announced before the original event.
				if (e.PropertyName != "IsDirty")
				{
					_propertyChanged(this, new PropertyChangedEventArgs("IsDirty"));
				}
				_propertyChanged(o, e);
			}
		}

		#endregion


		[PrimaryKey(0)]
		public abstract int FrsId { get; protected internal set; }

		[PrimaryKey(1)]
		public abstract int ScnId { get; protected internal set; }


	}
}
