/*
 * Sets up the shared application domain settings and prints two of them. It then loads an
 * ExampleSettings object from XML, adds one to its run count, saves it and loads it back.
 */
using System;
using RalnoDor.Utilities.AppDomainUtils;

namespace RalnoDor.Examples
{
    public class ExampleSettings
    {
        public string Language { get; set; }

        public int Runs { get; set; }
    }

    /// <summary>
    /// Part 006: settings shared by the add-ins of one process, and an object saved as XML in the user's folder and
    /// loaded back.
    /// </summary>
    public static class Example006
    {
        public static void Run(string[] args)
        {
            ConfigAppDomain.InitAppDomain("en", "RalnoDor.Examples", "Utilities", "http://help.example/utilities", "Utilities example");
            Console.WriteLine($"Component: {ConfigAppDomain.GetComponentDisplayName()}, help: {ConfigAppDomain.GetHelpUrl()}");

            // Where DeserializeXml gives null, a new object with language en and Runs 0 is used,
            // so that run prints run 1.
            var saved = (ExampleSettings)ApplicationData.DeserializeXml(typeof(ExampleSettings), "ExampleSettings.xml") ?? new ExampleSettings() { Language = "en" };
            saved.Runs++;
            ApplicationData.SerializeXml(saved, "ExampleSettings.xml");

            var loaded = (ExampleSettings)ApplicationData.DeserializeXml(typeof(ExampleSettings), "ExampleSettings.xml");
            Console.WriteLine($"Saved to {ApplicationData.GetFilePath("ExampleSettings.xml")}");
            Console.WriteLine($"Loaded back: language {loaded.Language}, run {loaded.Runs}");
            Console.WriteLine($"Next free name: {ApplicationData.GetFileName("ExampleSettings.xml", ApplicationData.FileExistsAction.AddIndex)}");
        }
    }
}
