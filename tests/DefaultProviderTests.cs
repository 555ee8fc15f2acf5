using System.Collections.Specialized;
using System.ComponentModel;
using Telerik.Lists.Data;
using Xunit;

namespace Telerik.Lists.Tests
{
    public class DefaultProviderTests
    {
        /// <summary>
        /// Variable was made with a Nolics.net trial whose date has passed, so the provider's
        /// start ends in the trial's refusal.
        /// </summary>
        [Fact]
        public void StartEndsInTheTrialsRefusal()
        {
            DefaultProvider provider = new DefaultProvider();
            NameValueCollection config = new NameValueCollection();
            config.Add("connectionStringName", "Lists");

            LicenseException refusal = Assert.Throws<LicenseException>(() => provider.Initialize("Lists", config));

            Assert.Equal("Made with trial version of Nolics.net. For testing purposes only.", refusal.Message);
        }
    }
}
