using System.Net;
using Xunit;

namespace ReportForTeamCityAgent.Tests
{
    public class TeamcityClientTests : StandIn
    {
        private const string NamePath = "/httpAuth/app/rest/buildTypes/id:Shop_Build/name";

        [Fact]
        public void WrongPasswordThrowsWebException()
        {
            TeamcityClient client = new TeamcityClient("http://" + address, "admin", "wrong");

            Assert.Throws<WebException>(() => client.TCGetRequest(NamePath));
        }

        [Fact]
        public void ServerWithoutSchemeIsAskedOverHttps()
        {
            // the stand-in speaks plain http only, so an https request fails and sends no password in clear
            TeamcityClient client = new TeamcityClient(address, "admin", "secret");

            Assert.Throws<WebException>(() => client.TCGetRequest(NamePath));
        }
    }
}
