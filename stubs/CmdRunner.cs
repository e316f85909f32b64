// Replacement for Plastic SCM's CmdRunner library, which cannot be had here:
// runs a command line (program found on PATH, then its arguments) and returns its standard output.
using System.Diagnostics;

namespace Codice.CmdRunner
{
    public class CmdRunner
    {
        public static string ExecuteCommandWithStringResult(string command, string workingDir)
        {
            string[] parts = command.Split(' ', 2);
            ProcessStartInfo info = new ProcessStartInfo(parts[0], parts.Length > 1 ? parts[1] : string.Empty);
            info.WorkingDirectory = workingDir;
            info.RedirectStandardOutput = true;

            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
