using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Torritix_PV_Util_NASDUP_Framework;

namespace Torritix_PV_Util_Helper
{
    /// <summary>
    /// Writes the engine's results as XML
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// Writes each configuration's package and installed versions
        /// </summary>
        public static void WriteXmlInventoryOutput(bool stdOut, string outputFile, List<tConfiguration> configurations)
        {
            Write(stdOut, outputFile, "Inventory", configurations, Configuration => new XAttribute("installedVersion", Configuration.InstalledVersion));
        }

        /// <summary>
        /// Writes each configuration's version and the result of installing it
        /// </summary>
        public static void WriteXmlExecutionOutput(bool stdOut, string outputFile, List<tConfiguration> configurations)
        {
            Write(stdOut, outputFile, "Execution", configurations, Configuration => new XAttribute("result", Configuration.Result));
        }

        /// <summary>
        /// Writes a Configuration element each to the console or outputFile
        /// </summary>
        private static void Write(bool stdOut, string outputFile, string rootName, List<tConfiguration> configurations, Func<tConfiguration, XAttribute> state)
        {
            XElement Root = new XElement(rootName, configurations.Select(Configuration => new XElement("Configuration",
                new XAttribute("name", Configuration.Name), new XAttribute("version", Configuration.Version), state(Configuration))));

            if (stdOut) Console.WriteLine(Root);
            else Root.Save(outputFile);
        }
    }
}
