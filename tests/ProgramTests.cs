/*
 * Drives the built pellevio program end to end by starting it with dotnet as a separate process
 * and checking its exit code, standard output and standard error. Each test goes through the real
 * command-line parsing and the XML that XmlHelper writes. Tests that install or uninstall work on
 * a fresh copy of the example package, because the engine resolves source and target paths against
 * the config file's folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.VisualBasic.FileIO;
using Xunit;

namespace PelleVio.Tests
{
    /// <summary>
    /// Runs the built program through Main as a process
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Example package beside the test assembly; tests that only read it use it in place.
        /// </summary>
        static readonly string Example = Path.Combine(AppContext.BaseDirectory, "example");

        /// <summary>
        /// Runs pellevio with the arguments
        /// </summary>
        static (int ExitCode, string Out, string Err) Run(params string[] args)
        {
            using Process Pellevio = Process.Start(new ProcessStartInfo("dotnet", args.Prepend(Path.Combine(AppContext.BaseDirectory, "pellevio.dll")))
            { RedirectStandardOutput = true, RedirectStandardError = true });
            string Out = Pellevio.StandardOutput.ReadToEnd();
            string Err = Pellevio.StandardError.ReadToEnd();
            Pellevio.WaitForExit();
            return (Pellevio.ExitCode, Out, Err);
        }

        /// <summary>
        /// Copies example/ to a new temporary folder
        /// </summary>
        static string CopyExample()
        {
            // Each call gets its own folder, so tests never see one another's installed or
            // .version files.
            string Folder = Directory.CreateTempSubdirectory().FullName;
            FileSystem.CopyDirectory(Example, Folder);
            return Folder;
        }

        [Fact]
        public void InventoryGoesToTheConsoleOrTheFileNamedByF()
        {
            string Config = Path.Combine(Example, "pellevio.config"), OutputFile = Path.GetTempFileName();
            var Inventory = Run("-inventory", "-config", Config);
            // Nothing is installed under the shared example, so no .version file exists and the
            // installed version is empty.
            Assert.Contains("name=\"Firmware\" version=\"1.2.0\" installedVersion=\"\"", Inventory.Out);
            Assert.Contains("name=\"Agent\" version=\"3.1\" installedVersion=\"\"", Inventory.Out);

            // The upper-case switch should act like the lower-case one, and with -f nothing
            // reaches the console.
            Assert.Equal("", Run("-INVENTORY", "-config", Config, "-f", OutputFile).Out);
            // Contains rather than Equal, since XElement.Save adds an XML declaration that the
            // console output lacks.
            Assert.Contains(Inventory.Out.Trim(), File.ReadAllText(OutputFile));
        }

        [Theory]
        [InlineData("System.ArgumentOutOfRangeException", "-inventory", "-bogus")]
        [InlineData("System.FormatException", "-inventory", "-f")]
        [InlineData("System.Exception", "-config", "missing.config")]
        public void ArgumentErrorsEndWithAnException(string exception, params string[] args)
        {
            var Result = Run(args);
            Assert.NotEqual(0, Result.ExitCode);
            // The .NET runtime prints uncaught exceptions in this form, so the type name shows
            // which argument check fired.
            Assert.Contains("Unhandled exception. " + exception + ":", Result.Err);
        }

        [Fact]
        public void ExecuteInstallsThenReportsCurrent()
        {
            string Folder = CopyExample(), Config = Path.Combine(Folder, "pellevio.config");
            Assert.Contains("name=\"Firmware\" version=\"1.2.0\" result=\"Installed\"", Run("-execute", "-config", Config).Out);
            Assert.Equal("firmware 1.2.0\n", File.ReadAllText(Path.Combine(Folder, "installed/firmware.txt")));
            // The first run wrote a .version file that matches, so the second run copies nothing.
            Assert.Contains("name=\"Agent\" version=\"3.1\" result=\"Current\"", Run("-execute", "-config", Config).Out);
        }

        [Fact]
        public void ExecuteReportsAMissingSourceAsFailed()
        {
            string Folder = CopyExample();
            // File.Copy now throws for Agent only, yet Firmware must still install and the exit
            // code becomes 1.
            File.Delete(Path.Combine(Folder, "payload/agent.txt"));
            var Result = Run("-execute", "-config", Path.Combine(Folder, "pellevio.config"));
            Assert.Equal(1, Result.ExitCode);
            Assert.Contains("name=\"Agent\" version=\"3.1\" result=\"Failed\"", Result.Out);
            Assert.Contains("name=\"Firmware\" version=\"1.2.0\" result=\"Installed\"", Result.Out);
        }

        [Fact]
        public void InstallParkedComponentsInstallsTheArchive()
        {
            string Folder = CopyExample(), Target = Path.Combine(Folder, "parked.txt");
            // The absolute target survives the engine's Path.Combine, so the file lands in the
            // test folder; the relative source resolves inside the extracted archive.
            File.WriteAllText(Path.Combine(Folder, "pellevio.config"),
                $"<Configurations><Configuration name=\"Parked\" version=\"2\" source=\"payload/agent.txt\" target=\"{Target}\" /></Configurations>");
            // The zip goes beside the folder, not inside it, so it does not archive itself.
            ZipFile.CreateFromDirectory(Folder, Folder + ".zip");

            var Result = Run("-installParkedComponents", "-c", Folder + ".zip");
            Assert.Contains("name=\"Parked\" version=\"2\" result=\"Installed\"", Result.Out);
            Assert.Equal("agent 3.1\n", File.ReadAllText(Target));
        }

        [Fact]
        public void UninstallRemovesTheInstalledFiles()
        {
            string Folder = CopyExample(), Config = Path.Combine(Folder, "pellevio.config");
            Run("-execute", "-config", Config);
            Assert.Equal(0, Run("-uninstall", "-config", Config).ExitCode);
            // Uninstall deletes each target and its .version file, leaving installed/ empty.
            Assert.Empty(Directory.GetFiles(Path.Combine(Folder, "installed")));
        }
    }
}
