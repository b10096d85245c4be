/*
 * Checks how PropertyGenerator builds the server and share URLs from the AppProperties singleton
 * and GlobalValues.App, and that a flag such as IsTutorialViewed is kept separately for each
 * environment.
 */
using System.Collections.Generic;
using Core.Utility;
using Core.Utility.Properties;
using Xunit;

namespace Tests.CoreUtility
{
    public class UtilityTests
    {
        public UtilityTests()
        {
            TestSetup.Services();
        }

        [Fact]
        public void ServerUrlFollowsTheEnvironment()
        {
            var properties = AppProperties.Instance();
            properties.LocalApiBaseUrl = "127.0.0.1";
            properties.DynamicApiBaseUrl = "http://dyn.test/";

            var urls = new Dictionary<string, string>
            {
                ["Production"] = "https://cloud.example/",
                ["T"] = "https://test-cloud.example/",
                ["D"] = "https://dev-cloud.example/",
                ["Dynamic"] = "http://dyn.test/",
                ["Local"] = "http://127.0.0.1:8000/",
                ["other"] = "https://cloud.example/",
            };
            foreach (var pair in urls)
            {
                properties.Environment = pair.Key;
                Assert.Equal(pair.Value, PropertyGenerator.GetServerURL());
            }
        }

        [Fact]
        public void SharedUrlCarriesAppNameProjectAndDevice()
        {
            AppProperties.Instance().Environment = "Production";
            GlobalValues.App = AppType.SmartConcrete;

            // SmartConcrete appears lowercased in the path, followed by the API version, the
            // project code and the device's id as a query parameter.
            Assert.Equal("https://cloud.example/backend/api/smartconcrete/v2/share/abc/?device_uuid=device-1",
                PropertyGenerator.GetShareURL("abc"));
        }

        [Fact]
        public void PerEnvironmentFlagsAreKeptApart()
        {
            var properties = AppProperties.Instance();
            properties.Environment = "Local";
            properties.IsTutorialViewed = true;
            // Switching Environment switches which stored flag IsTutorialViewed reads, so the
            // tutorial flag set under Local is not seen under T.
            properties.Environment = "T";

            Assert.False(properties.IsTutorialViewed);
            properties.Environment = "Local";
            Assert.True(properties.IsTutorialViewed);
        }
    }
}
