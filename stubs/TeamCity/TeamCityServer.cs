// Stand-in for a TeamCity server: no TeamCity server can be had here, so this serves the two REST calls
// that ReportForTeamCityAgent makes, from an XML data file, with HTTP basic auth. It is not TeamCity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace TeamCity
{
    public class TeamCityServer
    {
        private HttpListener listener = new HttpListener();
        private XElement data;
        private string server;
        private string authorization;

        static void Main(string[] args)
        {
            TeamCityServer teamCity = new TeamCityServer(args[0], Environment.GetEnvironmentVariable("TEAMCITY_SERVER").Replace("http://", ""),
                Environment.GetEnvironmentVariable("TEAMCITY_USER"), Environment.GetEnvironmentVariable("TEAMCITY_PASSWORD"));
            teamCity.Start();
            Console.WriteLine("TeamCity stand-in on http://{0}/, stop with Ctrl+C", teamCity.server);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <param name="dataFile">XML file: buildType elements (id, name) and build elements (id, buildTypeId, number, status, state, agent), newest first</param>
        /// <param name="server">host:port to listen on</param>
        public TeamCityServer(string dataFile, string server, string user, string password)
        {
            data = XElement.Load(dataFile);
            this.server = server;
            authorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(user + ":" + password));
            listener.Prefixes.Add(string.Format("http://{0}/", server));
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception) // listener stopped
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            string path = context.Request.Url.AbsolutePath;
            string text = null;
            // Only the one user and password given to the constructor are accepted, by exact match
            // on the Authorization header; a real TeamCity server checks credentials against its
            // own user accounts.
            if (context.Request.Headers["Authorization"] != authorization)
                response.StatusCode = 401;
            else
            {
                if (path == "/httpAuth/app/rest/builds/")
                {
                    text = Builds(context.Request.QueryString["locator"]).ToString();
                    response.ContentType = "application/xml";
                }
                else if (path.StartsWith("/httpAuth/app/rest/buildTypes/id:") && path.EndsWith("/name"))
                {
                    string id = path.Split('/')[5].Substring("id:".Length);
                    text = data.Elements("buildType").Where(t => (string)t.Attribute("id") == id).Select(t => (string)t.Attribute("name")).FirstOrDefault();
                    response.ContentType = "text/plain";
                }
                if (text == null)
                    response.StatusCode = 404;
            }
            byte[] body = Encoding.UTF8.GetBytes(text ?? "");
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        /// <summary>
        /// The newest builds run on the locator's agent, at most its count
        /// </summary>
        private XElement Builds(string locator)
        {
            // Only the agentName and count dimensions of the locator are read, and both must be
            // present; a real TeamCity server also filters builds by other locator dimensions,
            // which this stub ignores.
            Dictionary<string, string> dimensions = locator.Split(',').Select(d => d.Split(':', 2)).ToDictionary(d => d[0], d => d[1]);
            List<XElement> builds = data.Elements("build")
                .Where(b => (string)b.Attribute("agent") == dimensions["agentName"])
                .Take(int.Parse(dimensions["count"]))
                .Select(b =>
                {
                    XElement build = new XElement(b);
                    build.SetAttributeValue("webUrl", string.Format("http://{0}/viewLog.html?buildId={1}", server, b.Attribute("id").Value));
                    return build;
                }).ToList();
            return new XElement("builds", new XAttribute("count", builds.Count), builds);
        }
    }
}
