using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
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

        protected StandIn()
        {
            // the sample data, with a successful build that has no buildTypeId and one of a configuration named
            // "Shop", part of "Shop Build"; agent ta-srv001-ss then has nine builds, newest first
            XElement data = XElement.Load(Path.Combine(AppContext.BaseDirectory, "builds.xml"));
            data.Add(XElement.Parse(@"<buildType id=""Shop"" name=""Shop"" />"));
            // The data file lists builds newest first, so inserting them after 1008 decides
            // whether the count of six reaches them.
            data.Elements("build").Single(b => (string)b.Attribute("id") == "1008").AddAfterSelf(
                XElement.Parse(@"<build id=""1013"" number=""5"" status=""SUCCESS"" state=""finished"" agent=""ta-srv001-ss"" />"),
                XElement.Parse(@"<build id=""1014"" buildTypeId=""Shop"" number=""9"" status=""SUCCESS"" state=""finished"" agent=""ta-srv001-ss"" />"));
            string dataFile = Path.GetTempFileName();
            data.Save(dataFile);
            // Port 0 makes the system pick a free loopback port. It is released again so the
            // HttpListener can bind it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            address = "127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = new TeamCityServer(dataFile, address, "admin", "secret");
            server.Start();
        }

        /// <summary>
        /// xUnit calls this after each test, closing the listener so its serving thread returns.
        /// </summary>
        public void Dispose()
        {
            server.Stop();
        }
    }
}
