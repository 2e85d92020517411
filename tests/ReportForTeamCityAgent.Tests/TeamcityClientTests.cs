using System.Net;
using Xunit;

namespace ReportForTeamCityAgent.Tests
{
    public class TeamcityClientTests : StandIn
    {
        private const string NamePath = "/httpAuth/app/rest/buildTypes/id:Shop_Build/name";

        [Fact]
        public void RequestsReturnConfigurationName()
        {
            TeamcityClient client = new TeamcityClient(address, "admin", "secret");

            Assert.Equal("Shop Build", client.TCGetRequest(NamePath));
            Assert.Equal("Shop Build", client.GetRequest("http://" + address + NamePath));
        }

        [Fact]
        public void WrongPasswordThrowsWebException()
        {
            TeamcityClient client = new TeamcityClient(address, "admin", "wrong");

            Assert.Throws<WebException>(() => client.TCGetRequest(NamePath));
        }
    }
}
