using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace Torritix_PV_Util_NASDUP_Framework
{
    /// <summary>
    /// Action chosen on the command line; zero until a switch sets it
    /// </summary>
    public class tAction
    {
        public byte Action;
    }

    /// <summary>
    /// One installable component of the package
    /// </summary>
    public class tConfiguration
    {
        public string Name, Version, Source, Target, InstalledVersion, Result;
    }

    /// <summary>
    /// Engine that inventories, installs and uninstalls the configurations of a config file
    /// </summary>
    public class tEngine
    {
        /// <summary>
        /// Config file, read when a job runs; "" means pellevio.config beside the program
        /// </summary>
        private string _configFile;

        /// <summary>
        /// Configurations the last job read
        /// </summary>
        public List<tConfiguration> Configurations;

        /// <summary>
        /// Constructor
        /// </summary>
        public tEngine(string configFile)
        {
            _configFile = configFile;
        }

        /// <summary>
        /// Loads the configurations and the installed version of each from its target's .version file
        /// </summary>
        public int Inventory()
        {
            string ConfigFile = Path.GetFullPath(_configFile == "" ? Path.Combine(AppContext.BaseDirectory, "pellevio.config") : _configFile);
            string Folder = Path.GetDirectoryName(ConfigFile);

            Configurations = XDocument.Load(ConfigFile).Root.Elements("Configuration").Select(Element => new tConfiguration
            {
                Name = (string)Element.Attribute("name"),
                Version = (string)Element.Attribute("version"),
                Source = Path.Combine(Folder, (string)Element.Attribute("source")),
                Target = Path.Combine(Folder, (string)Element.Attribute("target"))
            }).ToList();

            foreach (tConfiguration Configuration in Configurations)
            {
                string VersionFile = Configuration.Target + ".version";
                Configuration.InstalledVersion = File.Exists(VersionFile) ? File.ReadAllText(VersionFile) : "";
            }
            return 0;
        }

        /// <summary>
        /// Installs each configuration that is not current; returns 1 when any failed, else 0
        /// </summary>
        public int Execute()
        {
            int ExitValue = Inventory();

            foreach (tConfiguration Configuration in Configurations)
            {
                if (Configuration.InstalledVersion == Configuration.Version)
                {
                    Configuration.Result = "Current";
                    continue;
                }
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Configuration.Target));
                    File.Copy(Configuration.Source, Configuration.Target, true);
                    File.WriteAllText(Configuration.Target + ".version", Configuration.Version);
                    Configuration.Result = "Installed";
                }
                catch (Exception)
                {
                    Configuration.Result = "Failed";
                    ExitValue = 1;
                }
            }
            return ExitValue;
        }

        /// <summary>
        /// Extracts a zip of a package folder to a new temporary folder and executes its pellevio.config
        /// </summary>
        public int Execute(string archiveFile)
        {
            string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            ZipFile.ExtractToDirectory(archiveFile, Folder);
            _configFile = Path.Combine(Folder, "pellevio.config");
            return Execute();
        }

        /// <summary>
        /// Deletes each configuration's installed target and .version file
        /// </summary>
        public void Uninstall()
        {
            Inventory();

            foreach (tConfiguration Configuration in Configurations)
            {
                File.Delete(Configuration.Target);
                File.Delete(Configuration.Target + ".version");
            }
        }
    }
}
