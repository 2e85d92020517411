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
            TeamcityClient client = new TeamcityClient(address, "admin", "wrong");

            Assert.Throws<WebException>(() => client.TCGetRequest(NamePath));
        }
    }
}
