/*
 * Starts a bundled Python interpreter from the runtime folder beside the executable and runs a
 * script from the app folder. With the single argument --check-runtime it runs a console check,
 * waits, writes the combined output to a log file under local application data and returns the
 * script's exit code. Otherwise it launches the windowless client and returns 0 once the process
 * starts. A failure returns 1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

internal class Launcher
{
    [STAThread]
    private static int Main(string[] args)
    {
        string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
        // Any other argument count or value, including extra arguments next to the flag, selects
        // the normal launch.
        bool check = args.Length == 1 && args[0] == "--check-runtime";
        string pythonPath = Path.Combine(baseDirectory, "runtime", check ? "python.exe" : "pythonw.exe");
        string scriptPath = Path.Combine(baseDirectory, "app", check ? "portable_check.py" : "launch_client.py");
        // The shell folder is used only when the LOCALAPPDATA variable is unset.
        string localData = Environment.GetEnvironmentVariable("LOCALAPPDATA") ?? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        string logDirectory = Path.Combine(localData, "MelviNiaMail");

        try
        {
            if (!File.Exists(pythonPath) || !File.Exists(scriptPath))
            {
                throw new Exception("Extract the complete ZIP before opening DalbeVan-Mail.exe.");
            }

            // -I runs Python in isolated mode, and the quotes keep a script path containing spaces
            // as one argument.
            ProcessStartInfo startInfo = new ProcessStartInfo(pythonPath, "-I \"" + scriptPath + "\"");
            startInfo.WorkingDirectory = Path.Combine(baseDirectory, "app");
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            // Removing these keeps inherited variables from pointing the bundled interpreter at
            // another installation's libraries.
            startInfo.EnvironmentVariables.Remove("PYTHONHOME");
            startInfo.EnvironmentVariables.Remove("PYTHONPATH");
            // Tcl and Tk look up their script libraries from these paths, so they resolve inside
            // the bundled runtime.
            startInfo.EnvironmentVariables["TCL_LIBRARY"] = Path.Combine(baseDirectory, "runtime", "tcl", "tcl8.6");
            startInfo.EnvironmentVariables["TK_LIBRARY"] = Path.Combine(baseDirectory, "runtime", "tcl", "tk8.6");
            if (check)
            {
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
            }

            Process process = Process.Start(startInfo);
            if (check)
            {
                // Standard error is read alongside standard output, so neither pipe can fill and stall the check.
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Directory.CreateDirectory(logDirectory);
                File.WriteAllText(Path.Combine(logDirectory, "portable-runtime-check.txt"), output + error.Result);
                return process.ExitCode;
            }
            return 0;
        }
        catch (Exception exception)
        {
            // In check mode no dialog is shown, so the failure is reported only by the exit code
            // 1.
            if (!check)
            {
                MessageBox.Show("DalbeVan Mail could not start.\n\n" + exception.Message, "DalbeVan Mail", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return 1;
        }
    }
}
