using System;
using Torritix_PV_Util_Helper;
using Torritix_PV_Util_NASDUP_Framework;

namespace PelleVio
{
    /// <summary>
    /// Main program for the utilities command line interface
    /// </summary>
    class Program
    {
        /// <summary>
        /// Log file to store execution information
        /// </summary>
        public const string kLogFile = @"%programfiles%\dell\PowerVault\Appliances\Logs\pellevio.log";

        /// <summary>
        /// Product name string used by the Logging library
        /// </summary>
        public const string kProductName = "Torritix PV Utilities Appliance NAS DUP";

        /// <summary>
        /// Program argument tags
        /// </summary>
        static string _tagInventory = "-inventory";
        static string _tagExecute = "-execute";
        static string _tagFilename = "-f";
        static string _tagUninstall = "-uninstall";
        static string _tagInstallParked = "-installParkedComponents";
        static string _tagSubconfiguration = "-c";
        static string _tagConfigFile = "-config";
        

        /// <summary>
        /// Command to execute
        /// </summary>
        private enum tCommand
        {
            /// <summary>
            /// Kept first so that a new tAction's Action, read as this enum, means no action
            /// chosen, assuming it starts at zero.
            /// </summary>
            kUninitialized,
            kInventory,
            kExecution,
            kUninstall,
            kInstallParkedComponents
        };

        /// <summary>
        /// Main entry execution point
        /// </summary>
        /// <param name="args">Input arguments for execution</param>
        [STAThread]
        static void Main(string[] args)
        {
            // Local variables
            tAction Action = new tAction();
            // Console output is the default until a -f switch is seen.
            bool StdOut = true;
            string OutputFile = "";
            string ArchiveFile = "";
            string ConfigFile = "";
          
            int i;

            // Parse inputs
            for (i = 0; i < args.Length; i++)
            {
                // Switches are matched ignoring case; if several action switches are given, the
                // last one wins.
                if (args[i].Equals(_tagInventory, StringComparison.OrdinalIgnoreCase))   // Inventory tag
                {
                    Action.Action = (byte)tCommand.kInventory;
                }

                else if (args[i].Equals(_tagUninstall, StringComparison.OrdinalIgnoreCase))   // Uninstall tag
                {
                    Action.Action = (byte)tCommand.kUninstall;
                }
                else if (args[i].Equals(_tagExecute, StringComparison.OrdinalIgnoreCase)) // Execution tag
                {
                    Action.Action = (byte)tCommand.kExecution;
                }
                else if (args[i].Equals(_tagInstallParked, StringComparison.OrdinalIgnoreCase))
                {
                    Action.Action = (byte)tCommand.kInstallParkedComponents;
                }
                else if (args[i].Equals(_tagFilename, StringComparison.OrdinalIgnoreCase)) // Filename tag
                {
                    // Check for valid argument
                    if (args.Length <= i + 1) throw new System.FormatException();

                    // Giving -f sends the XML to the named file instead of the console.
                    StdOut = false;
                    // Skip the value so the next pass of the loop does not read it as a switch.
                    i = i + 1;
                    OutputFile = args[i].Trim();
                    
                }
                else if (args[i].Equals(_tagConfigFile, StringComparison.OrdinalIgnoreCase)) // Config File tag
                {
                    // Check for valid argument
                    if (args.Length <= i + 1) throw new System.FormatException();

                    i = i + 1;
                    ConfigFile = args[i].Trim();

                }
                else if (args[i].Equals(_tagSubconfiguration, StringComparison.OrdinalIgnoreCase)) // Subconfiguration tag
                {
                    // Check for valid argument
                    if (args.Length <= i + 1) throw new System.FormatException();

                    i = i + 1;
                    ArchiveFile = args[i].Trim();
                }
                else // Unknown tag
                {
                    // Any switch not listed above aborts the run with an exception before the
                    // engine is created, so a misspelled switch never falls through to a default
                    // action.
                    throw new System.ArgumentOutOfRangeException(args[i]);
                }
            } // Input parsing loop

            // Initialize engine for operations
            tEngine Engine = new tEngine(ConfigFile);
            // Becomes the process exit code, so callers see the engine's result.
            int ExitValue = 0;

            // Process execution request
            switch ((tCommand)Action.Action)
            {
                case tCommand.kInventory:
                    ExitValue = Engine.Inventory();
                    XmlHelper.WriteXmlInventoryOutput(StdOut, OutputFile, Engine.Configurations);
                    break;

                case tCommand.kExecution:
                    ExitValue = Engine.Execute();
                    XmlHelper.WriteXmlExecutionOutput(StdOut, OutputFile, Engine.Configurations);
                    break;

                case tCommand.kInstallParkedComponents:
                    // -installParkedComponents runs Execute with the archive named by -c; if -c
                    // was not given, ArchiveFile is still the empty string.
                    ExitValue = Engine.Execute(ArchiveFile);  // Subconfiguration is same as archive file
                    XmlHelper.WriteXmlExecutionOutput(StdOut, OutputFile, Engine.Configurations);
                    break;

                case tCommand.kUninstall:
                    // Uninstall writes no XML and leaves ExitValue at 0, so the process reports
                    // success whatever the engine does.
                    Engine.Uninstall();
                    break;
                default:
                    // No action switch leaves Action at kUninitialized, which ends here with an
                    // exception after the engine is created.
                    throw new Exception();
            }

            // Done requested action
            System.Environment.Exit(ExitValue);


        }
        /// <summary>
        /// Constructor
        /// </summary>
        public Program()
        {

        }
    }
}
