// Stand-in for the Nolics.net object mapper's attributes (Nolics.ORMapper.Base), which no
// registry serves: the attributes, properties and value conversions that src/ uses, and no more.
// It maps nothing.
using System;

namespace Nolics.ORMapper.Base
{
    /// <summary>
    /// Marks a class made with a trial version: OdbClassHelper.ContructClass refuses to build it
    /// once the date has passed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TrialAttribute : Attribute
    {
        public TrialAttribute(long expires, string message)
        {
            Expires = new DateTime(expires, DateTimeKind.Utc);
            Message = message;
        }

        public DateTime Expires { get; private set; }

        public string Message { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NObjectAttribute : Attribute
    {
        public string ClassName { get; set; }

        public string TableName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DataSourceAttribute : Attribute
    {
    }

    public enum NControlPropertyTypes
    {
        Control,
        IdComponent,
        PrimaryKey
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NControlPropertyAttribute : Attribute
    {
        public NControlPropertyAttribute(NControlPropertyTypes type)
        {
        }

        public int Ordinal { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IndexAttribute : Attribute
    {
        public IndexAttribute(string name)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class StringValueAttribute : Attribute
    {
        public int Length { get; set; }

        public bool Mandatory { get; set; }

        public string FieldName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class GuidValueAttribute : Attribute
    {
        public bool AutoGenGUID { get; set; }

        public static Guid ValueFromDS(object value)
        {
            return value is Guid ? (Guid)value : Guid.Empty;
        }

        public static object ValueToDS(Guid value)
        {
            return value;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IntegerValueAttribute : Attribute
    {
        public static int ValueFromDS(object value)
        {
            return value is int ? (int)value : 0;
        }

        public static object ValueToDS(int value)
        {
            return value;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class BooleanValueAttribute : Attribute
    {
        public bool Nullable { get; set; }

        public static bool? NullableValueFromDS(object value)
        {
            return value is bool ? (bool?)value : null;
        }

        public static object SaveAsBool(bool? value)
        {
            return value.HasValue ? (object)value.Value : DBNull.Value;
        }
    }

    public enum ConstraintModes
    {
        Delete
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class LinkToAttribute : Attribute
    {
        public string LinkFields { get; set; }

        public bool Indexed { get; set; }

        public ConstraintModes Constraint { get; set; }

        public static bool LoadedInGroup(GroupLoader loader, object link)
        {
            return loader != null;
        }

        public static void PreloadLink(object value)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RelationToAttribute : Attribute
    {
        public bool Transient { get; set; }

        public string ChildLinkProperty { get; set; }
    }
}
