using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace ReportForTeamCityAgent.Tests
{
    public class ReportTests : StandIn
    {
        [Fact]
        public void ReportShowsLatestSuccessfulBuildOfEachConfiguration()
        {
            string directory = Directory.CreateTempSubdirectory().FullName;
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(TeamcityClient).Assembly.Location + "\"");
            start.WorkingDirectory = directory;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.Environment["TEAMCITY_SERVER"] = address;
            start.Environment["TEAMCITY_USER"] = "admin";
            start.Environment["TEAMCITY_PASSWORD"] = "secret";
            Process program = Process.Start(start);
            program.StandardInput.Write("ta-srv001-ss\n6\n");
            program.StandardInput.Close();
            string output = program.StandardOutput.ReadToEnd();
            program.WaitForExit();

            Assert.Equal(0, program.ExitCode);
            Assert.Equal(new[] { "Shop Build", "No \"id\" in XML file:", "6 / 2" }, output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Skip(4));
            string link = "<a href=\"http://" + address + "/viewLog.html?buildId={0}\" style=color: #9ACD32>SUCCESS</a>";
            string[] rows = File.ReadAllLines(Path.Combine(directory, "ta-srv001-ss_report.html")).Select(l => l.Trim()).Where(l => l.StartsWith("<tr> <td")).ToArray();
            Assert.Equal(new[]
            {
                "<tr> <td valign=top>  All = 6; Show = 2   </td> <td valign=top>   </td> <td valign=top>",
                "<tr> <td valign=top>  Shop Build   </td> <td valign=top>  212 </td> <td valign=top>  " + string.Format(link, 1012),
                "<tr> <td valign=top>  No \"id\" in XML file:   </td> <td valign=top>  5 </td> <td valign=top>  " + string.Format(link, 1013),
            }, rows);
        }
    }
}
