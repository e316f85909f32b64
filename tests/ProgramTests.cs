/*
 * Runs the program's entry point in-process and checks its printed report: each test writes
 * revision lines to a temporary file named by CM_REVS, redirects the console, invokes Main with
 * the given arguments and splits the captured text into lines. The static constructor runs once,
 * before any test.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace plasticdatabasegrowth.Tests
{
    public class ProgramTests
    {
        static ProgramTests()
        {
            // Puts the stubs directory, four levels above the test output folder, first on PATH so
            // commands the program starts resolve there.
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs")) + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        static string[] Run(string revs, params string[] args)
        {
            string revsFile = Path.GetTempFileName();
            File.WriteAllText(revsFile, revs);
            Environment.SetEnvironmentVariable("CM_REVS", revsFile);
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Assembly.Load("plasticdatabasegrowth").EntryPoint.Invoke(null, new object[] { args });
            File.Delete(revsFile);
            // Splitting on '\n' leaves a trailing empty element.
            return output.ToString().Split('\n');
        }

        [Fact]
        public void ReportsLaterBinAndTxtGrowthInWholeMegabytes()
        {
            // Expected results: a counts only the 2018 bin row, 3145728 bytes = 3 MB. b's 2621440
            // bytes = 2.5 MB, printed as 2.
            string[] lines = Run("a 2017-12-31 bin 1048576\na 2018-01-02 bin 3145728\na 2018-01-02 dir 1048576\nb 2018-03-01 txt 2621440\n", "01/01/2018");

            Assert.Equal("Repository Name, Size (MB) growth since 01/01/2018", lines[0]);
            Assert.Contains("a,3", lines);
            Assert.Contains("b,2", lines);
        }

        [Fact]
        public void WarnsAndCountsZeroWhenSizeIsNotANumber()
        {
            string[] lines = Run("bad 2018-02-01 bin x\n", "01/01/2018");

            Assert.Contains("WARNING: Problem found processing bad revisions.", lines);
            Assert.Contains("bad,0", lines);
        }

        [Fact]
        public void PrintsUsageForWrongArgumentCount()
        {
            Assert.Equal("Usage: plasticdatabasegrowth.exe since_date", Run("")[0]);
        }
    }
}
