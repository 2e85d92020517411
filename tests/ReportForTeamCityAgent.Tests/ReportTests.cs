using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace ReportForTeamCityAgent.Tests
{
    public class ReportTests : StandIn
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own empty directory,
        /// used as the program's working directory where the report file appears.
        /// </summary>
        private string directory = Directory.CreateTempSubdirectory().FullName;

        [Fact]
        public void ReportShowsLatestSuccessfulBuildOfEachConfiguration()
        {
            // For ta-srv001-ss the test expects one line per configuration, the build without a
            // buildTypeId printed as the "No "id" in XML file:" line, and last the summary "6 /
            // 3", which matches the "All = 6; Show = 3" row checked below.
            Assert.Equal(new[] { "Shop Build", "No \"id\" in XML file:", "Shop", "6 / 3" }, Report("ta-srv001-ss"));
            string link = "<a href=\"http://" + address + "/viewLog.html?buildId={0}\" style=color: #9ACD32>SUCCESS</a>";
            Assert.Equal(new[]
            {
                "<tr> <td valign=top>  All = 6; Show = 3   </td> <td valign=top>   </td> <td valign=top>",
                "<tr> <td valign=top>  Shop Build   </td> <td valign=top>  212 </td> <td valign=top>  " + string.Format(link, 1012),
                "<tr> <td valign=top>  No \"id\" in XML file:   </td> <td valign=top>  5 </td> <td valign=top>  " + string.Format(link, 1013),
                "<tr> <td valign=top>  Shop   </td> <td valign=top>  9 </td> <td valign=top>  " + string.Format(link, 1014),
            }, Rows("ta-srv001-ss"));
        }

        [Fact]
        public void AgentWithNoBuildsGetsSummaryOnly()
        {
            // The data holds no builds for ta-srv009-ss, so only the summary line with zero counts
            // is expected, and the report has no build rows.
            Assert.Equal(new[] { "0 / 0" }, Report("ta-srv009-ss"));
            Assert.Equal(new[] { "<tr> <td valign=top>  All = 0; Show = 0   </td> <td valign=top>   </td> <td valign=top>" }, Rows("ta-srv009-ss"));
        }

        /// <summary>
        /// Runs the program for the agent and a count of 6, and returns what it prints after the prompts
        /// </summary>
        private string[] Report(string agent)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(TeamcityClient).Assembly.Location + "\"");
            start.WorkingDirectory = directory;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.Environment["TEAMCITY_SERVER"] = "http://" + address;
            start.Environment["TEAMCITY_USER"] = "admin";
            start.Environment["TEAMCITY_PASSWORD"] = "secret";
            Process program = Process.Start(start);
            // The agent name and the count 6 answer the program's two prompts in order; closing
            // the input afterwards means any further read gets end of input instead of waiting.
            program.StandardInput.Write(agent + "\n6\n");
            program.StandardInput.Close();
            string output = program.StandardOutput.ReadToEnd();
            program.WaitForExit();

            Assert.Equal(0, program.ExitCode);
            // Empty entries are removed before Skip(4), so blank lines cannot shift which four
            // leading lines are dropped as prompt output; a nonzero exit code fails the test
            // before any output is compared.
            return output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Skip(4).ToArray();
        }

        private string[] Rows(string agent)
        {
            // Lines are trimmed so indentation does not matter, and only lines starting with
            // exactly "<tr> <td" are kept as table rows.
            return File.ReadAllLines(Path.Combine(directory, agent + "_report.html")).Select(l => l.Trim()).Where(l => l.StartsWith("<tr> <td")).ToArray();
        }
    }
}
