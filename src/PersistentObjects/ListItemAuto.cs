/*
 * Maps a list item onto the sf_lst_ListItem table through the Nolics object-relational mapper.
 * Each column is kept twice: a current field changed by property setters, and an original field
 * holding the last loaded or committed value. Loading fills both fields, saving hands both to the
 * serializer, and leaving a transaction either restores the originals or promotes the current
 * values. Application plus ID identify the item, while Application plus ParentID link it to its
 * NamedList, so changing either link column drops the resolved parent and refreshes the foreign
 * key. Provider, cache, transaction and state are written only through OdbClassHelper calls by
 * reference.
 */
using System;
using System.Runtime.CompilerServices;
using Nolics.ORMapper.Base;
using System.ComponentModel;

namespace Telerik.Lists.PersistentObjects
{
	/// <summary>
	/// Class ListItem based on the table sf_lst_ListItem.
	/// </summary>
	public partial class ListItem : IOdbClass, IOdbView, INotifyPropertyChanged
	{
		/// <summary>
		/// Mapper bookkeeping: the provider and cache the item is attached to, the transaction it
		/// has joined, and its object state. The class only reads them here and leaves
		/// OdbClassHelper to write them through ref parameters.
		/// </summary>
		private OdbDataProvider nn_provider; // active provider
		private ObDataCache nn_cache;
		private Transaction nn_transaction;
		private OdbObjectStates nn_state;
	  
	  
		#region Class implementation of IOdbClass.

		OdbDataProvider IOdbView.Provider
		{
		  get { return nn_provider; }
		}

		ObDataCache IOdbView.Cache
		{
		  get { return nn_cache; }
		}

		OdbObjectStates IOdbClass.CurrentState
		{
		  get { return nn_state; }  		 
		}

		Transaction IOdbClass.CurrentTransaction
		{
		  get { return nn_transaction; }  		 
		}
		#endregion


		#region Auto generated properties
		#region Values

		/// <summary>
		/// Application belongs to both the primary key and the parent link, so after a change the
		/// resolved parent is dropped and the foreign key recomputed. CheckCPAssign is used here
		/// and for ID, while the other columns use CheckAssign.
		/// </summary>
		[NControlProperty(NControlPropertyTypes.Control)]
		[StringValue(Length=50)]
		public virtual string Application
		{
			get { return _fld__Application; }
			set 
			{
				OdbClassHelper.CheckCPAssign(this, "Application", _fld__Application, value);
				_fld__Application = value;
				FirePropertyChanged("Application");
				_fld__Parent.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
			}
		
		}
		private string _fld__Application;
		/// <summary>
		/// Holds the original value from the last load or commit. nn_undo copies it back,
		/// nn_committed overwrites it, and both values are passed to the serializer on save. Every
		/// other _org__ field follows the same pattern.
		/// </summary>
		private string _org__Application;
		
		/// <summary>
		/// Paired with Application as the primary key. Create assigns a new GUID while it is still
		/// empty.
		/// </summary>
		[NControlProperty(NControlPropertyTypes.Control, Ordinal=1)]
		[GuidValue(AutoGenGUID=true)]
		public virtual Guid ID
		{
			get { return _fld__ID; }
			set 
			{
				OdbClassHelper.CheckCPAssign(this, "ID", _fld__ID, value);
				_fld__ID = value;
				FirePropertyChanged("ID");
			}
		
		}
		private Guid _fld__ID;
		private Guid _org__ID;
		
		[StringValue(Length=256)]
		public virtual string Headline
		{
			get { return _fld__Headline; }
			set 
			{
				OdbClassHelper.CheckAssign(this, "Headline", _fld__Headline, value);
				_fld__Headline = value;
				FirePropertyChanged("Headline");
			}
		
		}
		private string _fld__Headline;
		private string _org__Headline;
		
		/// <summary>
		/// Stored in the Content column and wrapped by the public Content property. Setting this
		/// property directly leaves HasDynamicLinksImpl unchanged.
		/// </summary>
		[StringValue(FieldName="Content")]
		public virtual string ContentImpl
		{
			get { return _fld__ContentImpl; }
			set 
			{
				OdbClassHelper.CheckAssign(this, "ContentImpl", _fld__ContentImpl, value);
				_fld__ContentImpl = value;
				FirePropertyChanged("ContentImpl");
			}
		
		}
		private string _fld__ContentImpl;
		private string _org__ContentImpl;
		
		[IntegerValue]
		public virtual int Ordinal
		{
			get { return _fld__Ordinal; }
			set 
			{
				OdbClassHelper.CheckAssign(this, "Ordinal", _fld__Ordinal, value);
				_fld__Ordinal = value;
				FirePropertyChanged("Ordinal");
			}
		
		}
		private int _fld__Ordinal;
		private int _org__Ordinal;
		
		/// <summary>
		/// Nullable, so null can mark a flag that has not been computed yet. The HasDynamicLinks
		/// getter fills it in on demand.
		/// </summary>
		[BooleanValue(Nullable=true)]
		public virtual bool? HasDynamicLinksImpl
		{
			get { return _fld__HasDynamicLinksImpl; }
			set 
			{
				OdbClassHelper.CheckAssign(this, "HasDynamicLinksImpl", _fld__HasDynamicLinksImpl, value);
				_fld__HasDynamicLinksImpl = value;
				FirePropertyChanged("HasDynamicLinksImpl");
			}
		
		}
		private bool? _fld__HasDynamicLinksImpl;
		private bool? _org__HasDynamicLinksImpl;
		
		[GuidValue]
		public virtual Guid ParentID
		{
			get { return _fld__ParentID; }
			set 
			{
				OdbClassHelper.CheckAssign(this, "ParentID", _fld__ParentID, value);
				_fld__ParentID = value;
				FirePropertyChanged("ParentID");
				_fld__Parent.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
			}
		
		}
		private Guid _fld__ParentID;
		private Guid _org__ParentID;
		
		#endregion

		#region Links

		[LinkTo(LinkFields = "Application,ParentID", Indexed = true, Constraint=ConstraintModes.Delete)]
		public virtual NamedList Parent
		{
			get 
			{
				// If either link column is unset, there is no parent. Otherwise the NamedList is
				// looked up by the key pair Application, ParentID.
				if (_fld__Application == null || _fld__ParentID == default(Guid)) _fld__Parent.ResolveNull();
				else _fld__Parent.Resolve(new NamedList.PrimaryKey(((IOdbView) this).Provider, _fld__Application, _fld__ParentID), this);
				
				return _fld__Parent.Value;
			}
			set
			{
				OdbClassHelper.CheckLinkAssign(this, "Parent", _fld__Parent, value);
				
				if (value == null) 
				{
					Application = null;
					ParentID = default(Guid);
				}
				else 
				{
					// Copies the target's two primary key values in order. Each assignment runs
					// the link-column setter, which drops the cached parent and refreshes the
					// foreign key.
					object[] key = ((IOdbClass) value).GetPrimaryKey().Keys();
					
					Application = (string) key[0];
					ParentID = (Guid) key[1];
				}

			}
		}
		private LinkToValue<NamedList> _fld__Parent;
		
		#endregion
		#endregion
		
		
		#region Implementation of INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Fires the PropertyChanged event 
		/// </summary>
		/// <param name="propertyName">Name of the property</param>
		public virtual void FirePropertyChanged(string propertyName) 
		{
			OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
		}

		#endregion



		#region Class implementation of IOdbClass

		ObKey IOdbClass.GetPrimaryKey() 
		{ 
			// An unset Application or an empty ID yields a null key rather than a partial one, as
			// for a new item before Create assigns its GUID.
			if (_fld__Application == null || _fld__ID == default(Guid)) return new PrimaryKey(nn_provider, DBNull.Value);
			return new PrimaryKey(nn_provider, _fld__Application, _fld__ID); 
		}

		/// <summary>
		/// Order matters: BeginLoadClass runs before the fields are read. EndLoadClass then sets
		/// state, transaction, provider and cache, and returns the view to use.
		/// </summary>
		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
		{
			OdbClassHelper.BeginLoadClass(this, serInfo);
			nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}
		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			// Each column is read twice: false fetches the current value and true the original,
			// filling the _fld__ and _org__ pair.
			_fld__Application = (string) serInfo.GetValue("Application", false);
			_org__Application = (string) serInfo.GetValue("Application", true);
			
			_fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
			_org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
			
			_fld__Headline = (string) serInfo.GetValue("Headline", false);
			_org__Headline = (string) serInfo.GetValue("Headline", true);
			
			_fld__ContentImpl = (string) serInfo.GetValue("Content", false);
			_org__ContentImpl = (string) serInfo.GetValue("Content", true);
			
			_fld__Ordinal = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", false));
			_org__Ordinal = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", true));
			
			_fld__HasDynamicLinksImpl = BooleanValueAttribute.NullableValueFromDS(serInfo.GetValue("HasDynamicLinksImpl", false));
			_org__HasDynamicLinksImpl = BooleanValueAttribute.NullableValueFromDS(serInfo.GetValue("HasDynamicLinksImpl", true));
			
			_fld__ParentID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ParentID", false));
			_org__ParentID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ParentID", true));

			// Dropped so the next Parent read resolves against the freshly loaded key columns.
			_fld__Parent.Unresolve();
		}
		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}
		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
			// When the item is loaded as part of a group, its parent is fetched at once through
			// the Parent getter.
			if (LinkToAttribute.LoadedInGroup(loader, null)) LinkToAttribute.PreloadLink(Parent);
			
		}

		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
		{
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData(serInfo);
		}

		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			// Each column passes its current and original values together. Guid, int and bool
			// values go through their attribute's converters first.
			serInfo.SetValue("Application", this, _fld__Application, _org__Application, typeof(string));
			serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(_fld__ID), GuidValueAttribute.ValueToDS(_org__ID), typeof(Guid));
			serInfo.SetValue("Headline", this, _fld__Headline, _org__Headline, typeof(string));
			serInfo.SetValue("Content", this, _fld__ContentImpl, _org__ContentImpl, typeof(string));
			serInfo.SetValue("Ordinal", this, IntegerValueAttribute.ValueToDS(_fld__Ordinal), IntegerValueAttribute.ValueToDS(_org__Ordinal), typeof(int));
			serInfo.SetValue("HasDynamicLinksImpl", this, BooleanValueAttribute.SaveAsBool(_fld__HasDynamicLinksImpl), BooleanValueAttribute.SaveAsBool(_org__HasDynamicLinksImpl), typeof(bool));
			serInfo.SetValue("ParentID", this, GuidValueAttribute.ValueToDS(_fld__ParentID), GuidValueAttribute.ValueToDS(_org__ParentID), typeof(Guid));
		}

		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			// --------- create a new Guid
			if (_fld__ID == default(Guid)) _fld__ID = Guid.NewGuid();
		
			// Makes the current values the originals, so an undo after creation returns to these
			// values rather than to defaults.
			nn_committed();
			
			OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache); 
		}
		void IOdbClass.Undelete()
		{
			OdbClassHelper.UndeleteClass(this, ref nn_state);
		}
		void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
		{
			OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}
		public virtual void Delete()
		{
			// The nn_DeleteObject hook runs before DeleteClass changes the state. It is empty here
			// and can be overridden.
			nn_DeleteObject();			
			OdbClassHelper.DeleteClass(this, ref nn_state);
		}
		

		protected virtual void nn_DeleteObject()
		{
		}

		#region Transaction commit logic
		void IOdbClass.BeginCommit()
		{
			OdbClassHelper.VerifyClass(this);
			nn_verifyData();
		}

		protected virtual void nn_verifyData()
		{
			// verify MaxLength on properties
			if (Application != null && Application.Length > 50) throw new LengthException("Application", 50);
			if (Headline != null && Headline.Length > 256) throw new LengthException("Headline", 256);
			// Content has no Length attribute, so this check does nothing.
			if (ContentImpl != null) ; // no limit on MaxLength
		}

		void IOdbClass.Join(Transaction tran)
		{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
		}
		void IOdbClass.Leave(Transaction tran, bool undo)
		{
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state); 
			// Undo restores every column from its original and drops the parent link; otherwise
			// the current values become the new originals.
			if (undo) nn_undo();
			else nn_committed();
		}

		protected virtual void nn_undo()
		{
			// original values from the database
			_fld__Application = _org__Application;
			_fld__ID = _org__ID;
			_fld__Headline = _org__Headline;
			_fld__ContentImpl = _org__ContentImpl;
			_fld__Ordinal = _org__Ordinal;
			_fld__HasDynamicLinksImpl = _org__HasDynamicLinksImpl;
			_fld__ParentID = _org__ParentID;
	  
			// reset the link
			_fld__Parent.Unresolve();
		}

		protected virtual void nn_committed()
		{
			// save the data
			_org__Application = _fld__Application;
			_org__ID = _fld__ID;
			_org__Headline = _fld__Headline;
			_org__ContentImpl = _fld__ContentImpl;
			_org__Ordinal = _fld__Ordinal;
			_org__HasDynamicLinksImpl = _fld__HasDynamicLinksImpl;
			_org__ParentID = _fld__ParentID;
		}
		#endregion

		ObKey IOdbClass.GetForeignKey(int index)
		{
			return nn_GetForeignKey(index);
		}
		ObKey IOdbClass.GetForeignKey(Type keyType)
		{
			return nn_GetForeignKey(keyType);
		}
		protected virtual ObKey nn_GetForeignKey(int index)
		{
			// Only index 0, the Parent foreign key, exists, and any other index returns null. A
			// missing Application or ParentID yields a null key.
			switch(index) 
			{
				case 0: 
					if (_fld__Application == null || _fld__ParentID == default(Guid)) return new FK__Parent(((IOdbView)this).Provider, DBNull.Value);
					else return new FK__Parent(((IOdbView)this).Provider, _fld__Application, _fld__ParentID);
			}
			return null;
		}
		protected virtual ObKey nn_GetForeignKey(Type keyType)
		{
			// Works like the index form but is selected by key type; only FK__Parent is known.
			if (keyType == typeof(FK__Parent)) 
			{
				if (_fld__Application == null || _fld__ParentID == default(Guid)) return new FK__Parent(((IOdbView)this).Provider, DBNull.Value);
				else return new FK__Parent(((IOdbView)this).Provider, _fld__Application, _fld__ParentID);
			}
			return null;
		}
		#endregion
		
		#region Constructor
	  
		/// <summary>
		/// This constructor is used to create new instances
		/// </summary>
		public ListItem()
		{
			OdbClassHelper.ContructClass(this);
		}

		#endregion

		#region PrimaryKey class

		/// <summary>
		/// Key of Application plus ID. Keys returns them in that order, which the ObKey-based
		/// constructor expects when reading them back.
		/// </summary>
		public class PrimaryKey : ObKey
		{
			private string f__Application;
			private Guid f__ID;
		
			public PrimaryKey(OdbDataProvider _provider, string p__Application, Guid p__ID) : base(_provider)
			{
				f__Application = p__Application;
				f__ID = p__ID;
			}
			public PrimaryKey(ObKey key) : base(key)
			{
				object[] keys = key.Keys();
				f__Application = (string) keys[0];
				f__ID = (System.Guid) keys[1];
			}
			public PrimaryKey(OdbDataProvider _provider, DBNull _null) : base (_provider, _null)
			{
			}
			/// <summary>
			/// Casts the other key to PrimaryKey and compares both parts by value.
			/// </summary>
			protected override bool KeysEqual(ObKey key)
			{
					return(
						f__Application == ((PrimaryKey) key).f__Application
						 && 
						f__ID == ((PrimaryKey) key).f__ID
						);
			}

			protected override int KeysHash()
			{
				return AddHash(f__Application.GetHashCode(), f__ID.GetHashCode()
				);
			}

			public override object[] Keys()
			{
				object[] keys = new object[2];
				keys[0] = f__Application;
				keys[1] = f__ID;
				return keys;
			}
		}
		#endregion
		#region FK__Parent class
		/// <summary>
		/// Foreign key to the parent list, built from Application plus ParentID in the same order
		/// as the arguments the Parent getter passes to NamedList.PrimaryKey.
		/// </summary>
		public class FK__Parent : ObKey
		{
			private string f__Application;
			private Guid f__ParentID;
		

			public FK__Parent(OdbDataProvider _provider, string p__Application, Guid p__ParentID) : base(_provider)
			{
				f__Application = p__Application;
				f__ParentID = p__ParentID;
			}

			public FK__Parent(ObKey key) : base(key)
			{
				object[] keys = key.Keys();
				f__Application = (string) keys[0];
				f__ParentID = (System.Guid) keys[1];
			}
			public FK__Parent(OdbDataProvider _provider, DBNull _null) : base (_provider, _null)
			{
			}

			protected override bool KeysEqual(ObKey key)
			{
					return(
						f__Application == ((FK__Parent) key).f__Application
						 && 
						f__ParentID == ((FK__Parent) key).f__ParentID
						);
			}

			protected override int KeysHash()
			{
				return AddHash(f__Application.GetHashCode(), f__ParentID.GetHashCode()
				);
			}

			public override object[] Keys()
			{
				object[] keys = new object[2];
				keys[0] = f__Application;
				keys[1] = f__ParentID;
				return keys;
			}
		}
	
		#endregion

	}

}
