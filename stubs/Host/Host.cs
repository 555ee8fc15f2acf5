// Stand-in for the parts of the host CMS web application that src/ calls (application, security,
// link parsing and data access helpers). The host is not rebuilt: plain bodies, called members only.
using System;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Reflection;
using System.Threading;
using Nolics.ORMapper.Base;

namespace Telerik
{
    public static class ApplicationHelper
    {
        /// <summary>
        /// The provider's applicationName setting, "/" when it is empty.
        /// </summary>
        public static string GetApplication(NameValueCollection config)
        {
            string name = config["applicationName"];
            return string.IsNullOrEmpty(name) ? "/" : name;
        }
    }
}

namespace Telerik.Security
{
    public static class SecurityManager
    {
        /// <summary>
        /// The name of the current principal.
        /// </summary>
        public static string GetCurrentUserName()
        {
            return Thread.CurrentPrincipal.Identity.Name;
        }
    }
}

namespace Telerik.Security.Permissions
{
    public interface IOwnership
    {
    }

    public static class ApplicationPermission
    {
        /// <summary>
        /// An owner holds every right.
        /// </summary>
        public const int DefaultOwnerRights = -1;
    }
}

namespace Telerik.Cms.Web
{
    public static class LinkParser
    {
        /// <summary>
        /// The host's link parser is not rebuilt: this stand-in finds no dynamic links.
        /// </summary>
        public static bool ContainsDynamicLinks(string content)
        {
            return false;
        }
    }
}

namespace Telerik.DataAccess
{
    public static class DataConnection
    {
        public static void Initialize(bool force, Assembly assembly)
        {
        }
    }

    public static class NolicsHelper
    {
        /// <summary>
        /// The mapper's data provider for the named connection string.
        /// </summary>
        public static OdbDataProvider SetConnection(string connectionStringName, string providerName)
        {
            return new OdbDataProvider();
        }
    }

    public class ProviderDatabaseUpgradeException : Exception
    {
        public ProviderDatabaseUpgradeException(ProviderBase provider)
            : base(provider.GetType().Name + "'s database needs an upgrade, which this trust level does not allow.")
        {
        }
    }
}

namespace Telerik.DataAccess.CustomTypes
{
    /// <summary>
    /// A date kept in the database as UTC.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UtcDateTimeValueAttribute : Attribute
    {
        public static DateTime ValueFromDS(object value)
        {
            return value is DateTime ? ((DateTime)value).ToLocalTime() : DateTime.MinValue;
        }

        public static object ValueToDS(DateTime value)
        {
            return value.ToUniversalTime();
        }
    }
}
