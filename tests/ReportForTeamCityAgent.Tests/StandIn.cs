using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using TeamCity;

namespace ReportForTeamCityAgent.Tests
{
    /// <summary>
    /// Starts the TeamCity stand-in on a free loopback port, user "admin", password "secret", for each test
    /// </summary>
    public abstract class StandIn : IDisposable
    {
        protected string address;
        private TeamCityServer server;

        // newest first: agent ta-srv001-ss has seven builds, a count of 6 leaves out the last one
        private const string Data = @"<teamcity>
  <buildType id=""Shop_Build"" name=""Shop Build"" />
  <buildType id=""Shop_Tests"" name=""Shop Tests"" />
  <buildType id=""Shop_Release970"" name=""Shop Release 970"" />
  <buildType id=""Agent_Updater"" name=""Updater"" />
  <buildType id=""Docs_Publish"" name=""Docs Publish"" />
  <build id=""9"" buildTypeId=""Shop_Build"" number=""212"" status=""SUCCESS"" state=""finished"" agent=""ta-srv001-ss"" />
  <build id=""8"" buildTypeId=""Shop_Tests"" number=""87"" status=""FAILURE"" state=""finished"" agent=""ta-srv001-ss"" />
  <build id=""7"" buildTypeId=""Docs_Publish"" number=""15"" status=""SUCCESS"" state=""finished"" agent=""ta-srv002-ss"" />
  <build id=""6"" buildTypeId=""Agent_Updater"" number=""3"" status=""SUCCESS"" state=""finished"" agent=""ta-srv001-ss"" />
  <build id=""5"" buildTypeId=""Shop_Release970"" number=""970.4"" status=""SUCCESS"" state=""finished"" agent=""ta-srv001-ss"" />
  <build id=""4"" number=""5"" status=""SUCCESS"" state=""finished"" agent=""ta-srv001-ss"" />
  <build id=""3"" buildTypeId=""Shop_Tests"" number=""86"" status=""SUCCESS"" state=""finished"" agent=""ta-srv001-ss"" />
  <build id=""2"" buildTypeId=""Docs_Publish"" number=""14"" status=""SUCCESS"" state=""finished"" agent=""ta-srv001-ss"" />
</teamcity>";

        protected StandIn()
        {
            string dataFile = Path.GetTempFileName();
            File.WriteAllText(dataFile, Data);
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            address = "127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = new TeamCityServer(dataFile, address, "admin", "secret");
            server.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }
    }
}
