/*
 * Asks on the console for an agent name and a build count, fetches that many recent builds run on
 * the agent from the TeamCity REST API, and writes an HTML table of configurations to a file.
 * BuildHistory drives the flow: GetAgentHistory fetches the build list XML, WriteReport
 * deserializes it into builds and looks up each configuration's name with one request per build.
 * TeamcityClient sends every request with Basic authorization. Only the first listed build of each
 * configuration counts, and it appears as a row only if its status contains SUCCESS.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Net;
using System.Text;
using System.Linq;

namespace ReportForTeamCityAgent
{
    /// <summary>
    /// TC report per Agent
    /// </summary>
    class Program
    {
        /// <summary>
        /// Reads the two inputs in order, runs one report, then waits for a key before the console
        /// closes.
        /// </summary>
        static void Main(string[] args)
        {
            Console.WriteLine("Enter name of agent... and count of build...");
            Console.WriteLine("Example: \"ta-srvxxx-ss\"");
            string AgentName = Console.ReadLine();
            Console.WriteLine("Enter last build cout...");
            Console.WriteLine("Example: 300. Recommended to not more than 10000");
            // Convert.ToInt32 throws FormatException on non-numeric text and returns 0 for null
            // input; the value goes unchecked into the count locator.
            int BuildsCount = Convert.ToInt32(Console.ReadLine());
            BuildHistory tcbh = new BuildHistory(AgentName, BuildsCount);
            tcbh.WriteReport();
            Console.Read();
        }
    }

    /// <summary>
    /// Holds the agent name and count given to the constructor and the last deserialized build
    /// list, which WriteReport fills.
    /// </summary>
    class BuildHistory
    {
        private TeamcityClient tcClient = null;
        private builds _builds = null;
        /// <summary>
        /// Rest API url path of Agent 
        /// </summary>
        private string agentURL;

        private string agent;
        private int count;
        private TeamcityBuildStatus status { get; set; }
        private string startHTML = @"
        <html> <body> 
         <table border=1 cellpadding=10 cellspacing=0> <tr><tr> 
            ";

        private string endHTML = @"

        </html> </body>
         </tr> </table>
        ";
        public BuildHistory(string agentName, int buildcount)
        {
            agent = agentName;
            count = buildcount;
            // Server, user and password come from environment variables, each with its own
            // fallback when unset.
            tcClient = new TeamcityClient(Environment.GetEnvironmentVariable("TEAMCITY_SERVER") ?? "teamcity.example", Environment.GetEnvironmentVariable("TEAMCITY_USER") ?? "<user>", Environment.GetEnvironmentVariable("TEAMCITY_PASSWORD") ?? "<password>");
        }


        private string GetAgentHistory()
        {
            // personal:any lets the server include personal builds, and count caps how many builds
            // it returns; agent and count are inserted as given.
            agentURL = string.Format(@"/httpAuth/app/rest/builds/?locator=agentName:{0},personal:any,count:{1}", agent, count);
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            string xmlResponse = tcClient.TCGetRequest(agentURL);

            // Parsing here makes malformed XML throw an XmlException before WriteReport tries to
            // deserialize the raw string.
            doc.LoadXml(xmlResponse);

            return xmlResponse;
        }

        /// <summary>
        /// Returns the body of the /name endpoint as plain text, so one HTTP request is made per
        /// call.
        /// </summary>
        private string GetConfigurationNameById(string id)
        {
            // A null or empty id returns a message string instead, which WriteReport then treats
            // as a configuration name.
            if (string.IsNullOrEmpty(id))
                return string.Format(@"No ""id"" in XML file:{0}", id);
            string url = @"/httpAuth/app/rest/buildTypes/id:" + id + "/name";
            string title = tcClient.TCGetRequest(url);

            return title;
        }

        public void WriteReport()
        {
            string data = GetAgentHistory();

            XmlSerializer serializer = new XmlSerializer(typeof(builds));
            XmlReader reader = XmlReader.Create(new StringReader(data));
            _builds = (builds)serializer.Deserialize(reader);

            List<string> names = new List<string>();
            string html = startHTML;
            string rows = null;
            int index = 0; // count of printed projects
            // A response with no build elements leaves the array null, so an empty array stands in
            // and the loop does not run.
            foreach (var build in _builds.build ?? new buildsBuild[0])
            {
                string proName = GetConfigurationNameById(build.buildTypeId);

                // Exact name Updater, or any name containing 970, is dropped before deduplication,
                // so it never reaches names.
                if (proName.Equals("Updater") || proName.Contains("970"))
                    continue;

                // The name is recorded whether or not the build succeeded, so only the first build
                // listed per configuration decides. For example, builds listed as A FAILURE then A
                // SUCCESS give no row for A.
                if (names.Count(n => n.Equals(proName)) == 0)
                {
                    names.Add(proName);

                    if (build.status.Contains("SUCCESS"))
                    {
                        Console.WriteLine(proName);
                        rows += AppendToHTML(proName, build.number, HtmlHyperlink(build.status, build.webUrl));
                        index++;
                    }
                }
            }

            // add summary
            html += AppendToHTML(string.Format("All = {0}; Show = {1}", _builds.count, index), "", "");
            // add rows
            html += rows;
            // add end of html
            html += endHTML;

            // The file goes to the working directory, named after the agent, and replaces any
            // existing file of that name.
            File.WriteAllText(agent + "_report.html", html);

            // Prints the server's count attribute against the number of rows shown, e.g. 300 / 12.
            Console.WriteLine("{0} / {1}", _builds.count, index);
        }

        /// <summary>
        /// Deserializes a builds document from a file on disk rather than from the REST response.
        /// </summary>
        private builds DeserializeObject(string filename)
        {
            Console.WriteLine("Reading with XmlReader");
            XmlSerializer serializer = new XmlSerializer(typeof(builds));
            FileStream fs = new FileStream(filename, FileMode.Open);

            XmlReader reader = XmlTextReader.Create(fs);

            builds b = (builds)serializer.Deserialize(reader);

            fs.Close();

            return b;
        }

        /// <summary>
        /// Inserts message as the link text and link as the href without escaping either.
        /// </summary>
        public static string HtmlHyperlink(string message, string link)
        {
            return "<a href=\"" + link + "\"" + " style=color: #9ACD32>" + message + "</a>";
        }

        /// <summary>
        /// Produces one three-cell row; the summary row passes empty strings for the second and
        /// third cells.
        /// </summary>
        private string AppendToHTML(string project, string buildNumber, string web)
        {
            return string.Format(@"<tr> <td valign=top>  {0}   </td> <td valign=top>  {1} </td> <td valign=top>  {2} " + "\n", project, buildNumber, web);
        }

    }

    /// <summary>
    /// Keeps the server base URL, the credentials and the timeout, and adds Basic authorization to
    /// each request.
    /// </summary>
    public class TeamcityClient
    {
        private string tcUrl;
        private string tcAddress;
        private string tcUser;
        private string tcPassword;
        private int requestTimeout;

        public TeamcityClient(string tcUrl, string tcUser, string tcPassword)
        {
            this.tcUrl = tcUrl.Contains("://") ? tcUrl : string.Format("https://{0}", tcUrl);
            tcAddress = tcUrl;
            this.tcUser = tcUser;
            this.tcPassword = tcPassword;
            this.requestTimeout = 300; // sec
        }

        /// <summary>
        /// Takes a full URL rather than a path and returns null when the status is not 200 OK.
        /// </summary>
        public string GetRequest(string url = @"https://teamcity.example")
        {
            var authInfo = tcUser + ":" + tcPassword;

            authInfo = Convert.ToBase64String(Encoding.Default.GetBytes(authInfo));

            HttpWebRequest httpWebReq = (HttpWebRequest)WebRequest.Create(url);
            httpWebReq.Headers["Authorization"] = "Basic " + authInfo;

            HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebReq.GetResponse();

            if (httpWebResponse.StatusCode == HttpStatusCode.OK)
            {
                Stream responseStream = httpWebResponse.GetResponseStream();

                StreamReader streamReader = null;
                // With no charset reported, StreamReader uses its default decoding; otherwise
                // Encoding.Default is used.
                if (httpWebResponse.CharacterSet == null)
                {
                    streamReader = new StreamReader(responseStream);
                }
                else
                {
                    streamReader = new StreamReader(responseStream, Encoding.Default);
                }

                var result = streamReader.ReadToEnd();

                httpWebResponse.Close();
                streamReader.Close();
                return result;
            }
            return null;
        }

        public string TCGetRequest(string path)
        {
            return TCRequest(path, "Get");
        }

        private string TCRequest(string path, string requestMethod, string contentType = "", string content = "", bool isFullPath = false)
        {
            string url = isFullPath ? path : (tcUrl + path);
            var webrequest = WebRequest.Create(url);
            CreateBase64Authorization(ref webrequest, tcUser, tcPassword);
            AddContent(ref webrequest, requestMethod, contentType, content);
            // requestTimeout is in seconds, so 300 becomes 300000 milliseconds.
            webrequest.Timeout = requestTimeout * 1000;
            // GetResponse throws WebException on error statuses, so callers get an exception
            // rather than a null result.
            using (WebResponse webresponse = webrequest.GetResponse())
            {
                using (Stream tcstream = webresponse.GetResponseStream())
                {
                    using (StreamReader streamreader = new StreamReader(tcstream))
                    {
                        string result = streamreader.ReadToEnd();
                        streamreader.Close();
                        tcstream.Close();
                        webresponse.Close();
                        return result;
                    }
                }
            }
        }

        private void AddContent(ref WebRequest webRequest, string requestMethod, string contentType, string content)
        {
            webRequest.Method = requestMethod;
            // The comparison ignores case, so TCGetRequest's "Get" sends no body; for other
            // methods ContentLength is set before the request stream is opened.
            if (requestMethod.ToLower() != "get")
            {
                webRequest.ContentType = contentType;
                webRequest.ContentLength = content.Length;
                Stream requestStream = webRequest.GetRequestStream();
                byte[] bytes = Encoding.ASCII.GetBytes(content);
                requestStream.Write(bytes, 0, content.Length);
                requestStream.Close();
            }
        }
        private void CreateBase64Authorization(ref WebRequest webRequest, string user, string password)
        {
            // Builds the header value as Base64 of the ASCII bytes of user:password.
            byte[] credentialBuffer = Encoding.ASCII.GetBytes(String.Format("{0}:{1}", user, password));
            webRequest.Headers.Add("Authorization", String.Format("Basic {0}", Convert.ToBase64String(credentialBuffer)));
        }
    }
}
