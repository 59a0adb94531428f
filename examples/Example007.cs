/*
 * Writes two configuration files and a file naming the default into one folder under the temp
 * path, each through its own XmlFullReader. Only then is a repository opened over that folder, and
 * it prints each configuration it lists and the default it returns.
 */
using System;
using System.IO;
using System.Linq;
using RalnoDor.Repository.Common;
using RalnoDor.Repository.Configuration;
using RalnoDor.Repository.Data.Xml.Implemantations;
using RalnoDor.Repository.Repositories.Implementations;

namespace RalnoDor.Examples
{
    public class ExampleConfiguration : IXmlConfiguration
    {
        public string ConfigurationName { get; set; }

        public int Precision { get; set; }
    }

    /// <summary>
    /// Part 007: a folder of configurations, one XML file each, with a default named in the folder.
    /// </summary>
    public static class Example007
    {
        public static void Run(string[] args)
        {
            var folder = Path.Combine(Path.GetTempPath(), "RalnoDor.Examples", "Configurations");
            // Each tuple is a name and a precision, and the file is named after the configuration,
            // so Rough.xml holds precision 1 and Fine.xml holds precision 3.
            foreach (var configuration in new[] { ("Rough", 1), ("Fine", 3) })
            {
                new XmlFullReader<ExampleConfiguration>(Path.Combine(folder, configuration.Item1 + ".xml"))
                    .SerializeItem(new ExampleConfiguration() { ConfigurationName = configuration.Item1, Precision = configuration.Item2 });
            }
            // The default is stored by name in its own file under
            // DefaultConfigurationNameProvider.FileName, here naming Fine.
            new XmlFullReader<DefaultConfigurationNameProvider>(Path.Combine(folder, DefaultConfigurationNameProvider.FileName))
                .SerializeItem(new DefaultConfigurationNameProvider() { ConfigurationName = "Fine" });

            var repository = new ConfigurationFilesRepositorySimple<ExampleConfiguration>(folder);
            Console.WriteLine($"Configurations in {folder}:");
            foreach (var configuration in repository.Configurations)
            {
                Console.WriteLine($"  {configuration.Item.ConfigurationName} (precision {configuration.Item.Precision}) from {configuration.FileInformation.Name}");
            }
            Console.WriteLine($"Default: {repository.GetDefaultConfig().Item.ConfigurationName}");
        }
    }
}
