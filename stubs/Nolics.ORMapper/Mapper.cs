// Stand-in for the Nolics.net object mapper (Nolics.ORMapper.Base), which no registry serves and
// which would outgrow this project: the types and members that src/ calls, with plain bodies. It
// persists nothing; there is no database layer. The trial check of ContructClass is in force.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Nolics.ORMapper.Base
{
    public enum OdbObjectStates
    {
        New
    }

    public enum QueryCondition
    {
        Equals
    }

    public interface IOdbView
    {
        OdbDataProvider Provider { get; }
        ObDataCache Cache { get; }
        IOdbView LoadDSData(OdbSerializationLoad serInfo);
        void LoadedDSData(GroupLoader loader);
        void SaveDSData(OdbSerializationSave serInfo);
        void Attach(OdbDataProvider provider, ObDataCache cache);
    }

    public interface IOdbClass : IOdbView
    {
        OdbObjectStates CurrentState { get; }
        Transaction CurrentTransaction { get; }
        ObKey GetPrimaryKey();
        ObKey GetForeignKey(int index);
        ObKey GetForeignKey(Type keyType);
        void Undelete();
        void BeginCommit();
        void Join(Transaction tran);
        void Leave(Transaction tran, bool undo);
    }

    public interface IOdbEventDelete
    {
        void DeleteObject();
    }

    public abstract class ObKey
    {
        protected ObKey(OdbDataProvider provider)
        {
        }

        protected ObKey(ObKey key)
        {
        }

        protected ObKey(OdbDataProvider provider, DBNull value)
        {
        }

        protected static int AddHash(int first, int second)
        {
            return first * 31 + second;
        }

        protected abstract bool KeysEqual(ObKey key);

        protected abstract int KeysHash();

        public abstract object[] Keys();
    }

    public class OdbDataProvider
    {
        public void Upgrade()
        {
        }
    }

    public class ObDataCache
    {
        private static readonly ObDataCache current = new ObDataCache();

        public static ObDataCache Current
        {
            get { return current; }
        }
    }

    public class Transaction
    {
        public void Create(IOdbClass obj, OdbDataProvider provider)
        {
        }

        public void Join(IOdbClass obj)
        {
        }

        public void Leave(IOdbClass obj)
        {
        }

        public void Delete(IOdbClass obj)
        {
        }

        public void Commit()
        {
        }
    }

    public class GroupLoader
    {
    }

    public class OdbSerializationLoad
    {
        public object GetValue(string field, bool original)
        {
            return null;
        }
    }

    public class OdbSerializationSave
    {
        public void SetValue(string field, object owner, object value, object original, Type type)
        {
        }
    }

    public class LengthException : Exception
    {
        public LengthException(string field, int length)
            : base(field + " is longer than " + length + ".")
        {
        }
    }

    public class MandatoryException : Exception
    {
        public MandatoryException(string field)
            : base(field + " is mandatory.")
        {
        }
    }

    public static class OdbClass
    {
        /// <summary>
        /// Nothing is stored, so nothing is found.
        /// </summary>
        public static IOdbClass LoadByPrimaryKey(IOdbClass key, OdbDataProvider provider, ObDataCache cache)
        {
            return null;
        }
    }

    public static class OdbClassHelper
    {
        /// <summary>
        /// Called from the constructor of each persistent class. A class made with a trial version
        /// is refused once the trial's date has passed.
        /// </summary>
        public static void ContructClass(IOdbClass obj)
        {
            foreach (TrialAttribute trial in obj.GetType().GetCustomAttributes(typeof(TrialAttribute), true))
            {
                if (DateTime.UtcNow > trial.Expires)
                    throw new LicenseException(obj.GetType(), obj, trial.Message);
            }
        }

        public static void PropertyChanged(PropertyChangedEventHandler handler, object sender, string propertyName)
        {
            if (handler != null)
                handler(sender, new PropertyChangedEventArgs(propertyName));
        }

        public static void CheckAssign(IOdbClass obj, string property, object oldValue, object newValue)
        {
        }

        public static void CheckCPAssign(IOdbClass obj, string property, object oldValue, object newValue)
        {
        }

        public static void CheckLinkAssign(IOdbClass obj, string property, object link, object newValue)
        {
        }

        public static void UpdateFK(IOdbClass obj, Type keyType)
        {
        }

        public static void BeginLoadClass(IOdbView obj, OdbSerializationLoad serInfo)
        {
        }

        public static IOdbView EndLoadClass(IOdbView obj, OdbSerializationLoad serInfo, ref OdbObjectStates state,
            ref Transaction transaction, ref OdbDataProvider provider, ref ObDataCache cache)
        {
            return obj;
        }

        public static void SaveClass(IOdbView obj, OdbSerializationSave serInfo)
        {
        }

        public static void CreateClass(IOdbClass obj, Transaction tran, OdbDataProvider provider, ObDataCache cache,
            ref OdbObjectStates state, ref OdbDataProvider objProvider, ref ObDataCache objCache)
        {
        }

        public static void UndeleteClass(IOdbClass obj, ref OdbObjectStates state)
        {
        }

        public static void AttachProvider(IOdbView obj, OdbDataProvider provider, ObDataCache cache,
            ref OdbObjectStates state, ref OdbDataProvider objProvider, ref ObDataCache objCache)
        {
        }

        public static void DeleteClass(IOdbClass obj, ref OdbObjectStates state)
        {
        }

        public static void VerifyClass(IOdbClass obj)
        {
        }

        public static void JoinTransaction(IOdbClass obj, Transaction tran, ref Transaction objTransaction,
            ref OdbObjectStates state)
        {
        }

        public static void LeaveTransaction(IOdbClass obj, Transaction tran, bool undo, ref Transaction objTransaction,
            ref OdbObjectStates state)
        {
        }
    }

    /// <summary>
    /// A query and its result.
    /// </summary>
    public class Query<T> : List<T>
    {
        public OdbDataProvider Provider { get; set; }

        public string OrderBy { get; set; }

        public void AndCondition(string field, QueryCondition condition, object value)
        {
        }

        public void LoadAll()
        {
        }
    }

    /// <summary>
    /// The child objects that link to a parent.
    /// </summary>
    public class Relation<T> : List<T>
    {
        public Relation(IOdbClass parent, string linkProperty, bool loaded)
        {
        }

        public void DoAutoRefresh(ObKey key)
        {
        }

        public void LoadRelation2(GroupLoader loader, ObKey key, object filter)
        {
        }

        public void CheckDelete(ObKey key, string linkProperty)
        {
        }

        public void Sort(string property, ListSortDirection direction)
        {
        }
    }

    /// <summary>
    /// The object that a link points to, once resolved.
    /// </summary>
    public struct LinkToValue<T>
    {
        private T value;

        public T Value
        {
            get { return value; }
        }

        public void Resolve(ObKey key, IOdbClass owner)
        {
        }

        public void ResolveNull()
        {
            value = default(T);
        }

        public void Unresolve()
        {
            value = default(T);
        }
    }
}

namespace Nolics.ORMapper.QueryManager
{
    /// <summary>
    /// Variable.cs imports this namespace and uses nothing from it; this type makes it exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Nolics.ORMapper.QueryManager.Base
{
    /// <summary>
    /// Variable.cs imports this namespace and uses nothing from it; this type makes it exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
