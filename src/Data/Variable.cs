/*
 * Maps one row of the variables table to an object the mapper can load, track and save, keyed by
 * the pair Application and Name. Each column keeps two copies: the _fld__ field that the
 * properties read and write, and the _org__ field holding the value last loaded, created or
 * committed. Loading fills both copies from serialized data, and saving hands both copies to the
 * serializer. Leaving a transaction either restores the current copies from the originals or
 * promotes the current copies to originals. Setters pass through OdbClassHelper before assigning
 * and raise PropertyChanged afterwards, and BeginCommit checks column lengths before anything is
 * written.
 */
using System;
using System.Data;
using Nolics.ORMapper.Base;
using Nolics.ORMapper.QueryManager.Base;
using Nolics.ORMapper.QueryManager;
using System.ComponentModel;
namespace Telerik.Lists.Data
{
    [Nolics.ORMapper.Base.Trial(633089088000000000, @"Made with trial version of Nolics.net. For testing purposes only.")]
    [Nolics.ORMapper.Base.NObject(ClassName = "ListsVariable", TableName = "sf_Lists_Variables")]
    [Nolics.ORMapper.Base.DataSource()]
    public class Variable : IOdbClass, IOdbView, INotifyPropertyChanged
    {
        #region IOdbClass Members

        /// <summary>
        /// Provider, cache, transaction and state are assigned only through ref arguments to
        /// OdbClassHelper calls in Create, Attach, LoadDSData, Join and Leave; the explicit
        /// interface properties below just expose them.
        /// </summary>
        OdbDataProvider nn_provider;

        ObDataCache nn_cache;

        Transaction nn_transaction;

        OdbObjectStates nn_state;

        OdbDataProvider IOdbView.Provider
        {
            get
            {
                return nn_provider;
            }
        }

        ObDataCache IOdbView.Cache
        {
            get
            {
                return nn_cache;
            }
        }

        OdbObjectStates IOdbClass.CurrentState
        {
            get
            {
                return nn_state;
            }
        }

        Transaction IOdbClass.CurrentTransaction
        {
            get
            {
                return nn_transaction;
            }
        }
        #endregion

        /// <summary>
        /// The helper call runs on every new instance before any property can be set, so the object
        /// starts in whatever state that helper assigns.
        /// </summary>
        public Variable() : base()
        {
            OdbClassHelper.ContructClass(this);
        }

        #region Properties

        string _fld__Application;
        /// <summary>
        /// Each _org__ field holds the value as last loaded, created or committed; nn_undo copies
        /// it back into the matching _fld__ field, and nn_committed overwrites it with the current
        /// value.
        /// </summary>
        string _org__Application;
        [Nolics.ORMapper.Base.StringValue(Length=50)]
        [Nolics.ORMapper.Base.NControlProperty(NControlPropertyTypes.IdComponent)]
        public virtual string Application
        {
            get
            {
                return _fld__Application;
            }
            set
            {
                // The check sees the old and new values before the field changes, so if it throws,
                // the field keeps its old value and no PropertyChanged is raised. Application and
                // Name go through CheckCPAssign because they are marked as key components, while
                // Value uses CheckAssign.
                OdbClassHelper.CheckCPAssign(this, "Application", _fld__Application, value);
                _fld__Application = value;
                FirePropertyChanged("Application");
            }
        }

        string _fld__Name;
        string _org__Name;
        [Nolics.ORMapper.Base.StringValue(Length=50)]
        [Nolics.ORMapper.Base.NControlProperty(NControlPropertyTypes.IdComponent, Ordinal=1)]
        public virtual string Name
        {
            get
            {
                return _fld__Name;
            }
            set
            {
                OdbClassHelper.CheckCPAssign(this, "Name", _fld__Name, value);
                _fld__Name = value;
                FirePropertyChanged("Name");
            }
        }

        string _fld__Value;
        string _org__Value;
        /// <summary>
        /// Length 256 here, and 50 on the two key columns, are the same limits that nn_verifyData
        /// enforces at commit.
        /// </summary>
        [Nolics.ORMapper.Base.StringValue(Length=256)]
        public virtual string Value
        {
            get
            {
                return _fld__Value;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "Value", _fld__Value, value);
                _fld__Value = value;
                FirePropertyChanged("Value");
            }
        }

        #endregion
		
		#region notification
		
				/// <summary>
				/// All handlers are combined into this single delegate. Add and remove are marked
				/// Synchronized, so they lock on the instance and concurrent subscriptions do not
				/// overwrite each other.
				/// </summary>
				private PropertyChangedEventHandler propertyChanged;
		
				public event PropertyChangedEventHandler PropertyChanged
				{
					[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
					add {propertyChanged = (PropertyChangedEventHandler)System.Delegate.Combine(propertyChanged, value);}
					[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
					remove {propertyChanged = (PropertyChangedEventHandler)System.Delegate.Remove(propertyChanged, value);}
				}
		
				public virtual void FirePropertyChanged(string propertyName)
				{
					// The delegate is passed as it stands, which is null when nobody has
					// subscribed.
					OdbClassHelper.PropertyChanged(propertyChanged, this, propertyName);
				}
		#endregion

        #region PrimaryKey Classes

        /// <summary>
        /// Value key for a Variable. Equality compares both strings with ordinal ==, and the hash
        /// combines both string hashes through AddHash, so two keys with the same Application and
        /// Name match in keyed lookups.
        /// </summary>
        public class PrimaryKey : ObKey
        {
            string f__Application;

            string f__Name;

            public PrimaryKey(OdbDataProvider _provider, string p__Application, string p__Name) : base(_provider)
            {
                f__Application = p__Application;
                f__Name = p__Name;
            }

            public PrimaryKey(ObKey key) : base(key)
            {
                // Copies from any key whose Keys() array holds Application at index 0 and Name at
                // index 1; a shorter array or non-string entries fail here.
                object[] _keys = key.Keys();
                f__Application = (string)_keys[0];
                f__Name = (string)_keys[1];
            }

            /// <summary>
            /// This is the key built when either key part is unset; it carries no Application or
            /// Name values.
            /// </summary>
            public PrimaryKey(OdbDataProvider _provider,DBNull _null) : base(_provider,_null)
            {
            }

            protected override bool KeysEqual(ObKey key)
            {
                return f__Application == ((PrimaryKey)key).f__Application &&
                    f__Name == ((PrimaryKey)key).f__Name ;
            }

            protected override int KeysHash()
            {
                // Both fields must be non-null here, since GetHashCode is called on each.
                // GetPrimaryKey builds a valued key only when both are set.
                return AddHash(f__Application.GetHashCode(),
                    f__Name.GetHashCode()) ;
            }

            public override object[] Keys()
            {
                object[] _keys = new object[2];
                _keys[0]=f__Application;
                _keys[1]=f__Name;
                return _keys;
            }   
        }

        ObKey IOdbClass.GetPrimaryKey()
        {
            // If either part is null, for example on a new Variable with only Name assigned, the
            // DBNull key is returned instead of a partial one.
            if(_fld__Application==null ||
                _fld__Name == null )
                return new PrimaryKey(nn_provider,DBNull.Value);

            return new PrimaryKey(nn_provider,_fld__Application,_fld__Name);   
        }
        #endregion

        #region IOdbView Members

        IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
        {
            // BeginLoadClass and EndLoadClass bracket the field reads. EndLoadClass receives
            // state, transaction, provider and cache by reference, and its return value is what
            // the caller gets back.
            OdbClassHelper.BeginLoadClass(this,serInfo);
            nn_LoadDSData(serInfo);
            return OdbClassHelper.EndLoadClass(this,serInfo,ref nn_state,ref nn_transaction,ref nn_provider,ref nn_cache ); ;
        }

        protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
        {
            // GetValue with false reads the current value into _fld__, and with true reads the
            // original value into _org__, so each column gets both copies back.
            _fld__Application=(string)serInfo.GetValue("Application",false);
            _org__Application=(string)serInfo.GetValue("Application",true);
            _fld__Name=(string)serInfo.GetValue("Name",false);
            _org__Name=(string)serInfo.GetValue("Name",true);
            _fld__Value=(string)serInfo.GetValue("Value",false);
            _org__Value=(string)serInfo.GetValue("Value",true);
        }

        void IOdbView.LoadedDSData(GroupLoader loader )
        {
            nn_LoadedDSData(loader );
        }

        protected virtual void nn_LoadedDSData(GroupLoader loader )
        {
        }

        void IOdbView.SaveDSData(OdbSerializationSave serInfo)
        {
            // The helper writes first. Then each of the three columns is written with its current
            // value, its original value and its type.
            OdbClassHelper.SaveClass(this,serInfo);
            nn_SaveDSData(serInfo);
        }

        protected virtual void nn_SaveDSData(OdbSerializationSave serInfo )
        {
            serInfo.SetValue("Application",this,this._fld__Application,this._org__Application,typeof(string));
            serInfo.SetValue("Name",this,this._fld__Name,this._org__Name,typeof(string));
            serInfo.SetValue("Value",this,this._fld__Value,this._org__Value,typeof(string));
        }
        public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
        {
            // Originals are set to the current values before the object is registered, so an undo
            // right after creation returns to these values rather than to null.
            nn_committed();//_org__ := _fld__
            OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state,
                ref nn_provider, ref nn_cache);
        }

        void IOdbClass.Undelete()
        {
            OdbClassHelper.UndeleteClass(this, ref nn_state);
        }

        void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
        {
            OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
        }

        #endregion

        #region Delete
        public virtual void Delete()
        {
            nn_DeleteObject();
            // The hook runs before DeleteClass changes nn_state, so overrides still see the object
            // in its state from before the delete.
            OdbClassHelper.DeleteClass(this, ref nn_state);
        }

        /// <summary>
        /// Virtual method in wich subclasses can refer to objects who refer this object,
        /// not in the DataBase but in memory. That is Nolics .NET builds an image of active
        /// objects in memory (.NET garbage collection).
        /// </summary>
        protected virtual void nn_DeleteObject()
        {
        }
        #endregion

        #region Transaction Methods

        void IOdbClass.BeginCommit()
        {
            OdbClassHelper.VerifyClass(this);
            // For example, a Name of 51 characters throws LengthException("Name", 50), while null
            // values pass. The checks read the public virtual properties, so an overridden getter
            // changes what is checked.
            nn_verifyData();
        }

        protected virtual void nn_verifyData()
        {
            if(Application!=null && Application.Length>50)
                throw new LengthException("Application",50);
            if(Name!=null && Name.Length>50)
                throw new LengthException("Name",50);
            if(Value!=null && Value.Length>256)
                throw new LengthException("Value",256);
        }

        void IOdbClass.Join(Transaction tran)
        {
            OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
        }

        void IOdbClass.Leave(Transaction tran, bool undo)
        {
            OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);

            // The helper updates state and transaction first. An undo then copies _org__ into
            // _fld__ for all three columns without raising PropertyChanged, while a commit copies
            // _fld__ into _org__.
            if (undo)
                nn_undo();
            else nn_committed();
        }

        protected virtual void nn_undo()
        {
            _fld__Application = _org__Application;
            _fld__Name = _org__Name;
            _fld__Value = _org__Value;
        }

        protected virtual void nn_committed()
        {
            _org__Application = _fld__Application;
            _org__Name = _fld__Name;
            _org__Value = _fld__Value;
        }

        ObKey IOdbClass.GetForeignKey(int index)
        {
            return nn_GetForeignKey(index);
        }

        ObKey IOdbClass.GetForeignKey(Type keyType)
        {
            return nn_GetForeignKey(keyType);
        }

        /// <summary>
        /// Both overloads return null for every index or type; subclasses can override them to
        /// supply foreign keys.
        /// </summary>
        protected virtual ObKey nn_GetForeignKey(int index)
        {
            return null;
        }

        protected virtual ObKey nn_GetForeignKey(Type keyType)
        {
            return null;
        }

        #endregion
    }

}
