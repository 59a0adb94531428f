// Stand-in of the host program's part that loads an add-in: reads the manifest, starts the add-in's application class,
// prints the ribbon it built, runs the commands of the buttons named on the command line ("Idling" raises the Idling
// event instead; "Button=answer" answers the button's dialog as a person would), and shuts the add-in down.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;

namespace RevitHost
{
    public static class Program
    {
        /// <summary>
        /// Arguments: the manifest (default: RalnoDor.addin beside the host), then button names, each with the answer to its
        /// dialog after "=" where one is to be given.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            var manifest = args.FirstOrDefault(x => x.EndsWith(".addin")) ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RalnoDor.addin");
            var addIn = XDocument.Load(manifest).Descendants("AddIn").First(x => (string)x.Attribute("Type") == "Application");
            var assemblyPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(manifest)), (string)addIn.Element("Assembly"));
            var application = (IExternalApplication)Activator.CreateInstance(Assembly.LoadFrom(assemblyPath).GetType((string)addIn.Element("FullClassName"), true));
            var uiApplication = new UIControlledApplication();

            string answer = null;
            using (new DialogCloser(form => Answer(form, answer)))
            {
                Console.WriteLine($"OnStartup: {application.OnStartup(uiApplication)}");
                PrintRibbon(uiApplication);
                foreach (var argument in args.Where(x => x != manifest))
                {
                    var name = argument.Split('=')[0];
                    answer = argument.Length > name.Length ? argument.Substring(name.Length + 1) : null;
                    if (name == "Idling")
                    {
                        Console.WriteLine("Idling");
                        uiApplication.RaiseIdling();
                    }
                    else
                    {
                        RunCommand(uiApplication, name);
                    }
                }
                Console.WriteLine($"OnShutdown: {application.OnShutdown(uiApplication)}");
            }
            return 0;
        }

        /// <summary>
        /// Fills the dialog's editable fields in their order with the answer's comma-separated values and clicks its OK;
        /// false where there is no answer to give.
        /// </summary>
        private static bool Answer(Form form, string answer)
        {
            var fields = form.Controls.Cast<Control>().Where(x => x is TextBox || x is NumericUpDown || x is CheckBox).ToList();
            if (answer == null || fields.Count == 0 || form.AcceptButton == null)
            {
                return false;
            }

            var values = answer.Split(new[] { ',' }, fields.Count);
            for (var i = 0; i < values.Length; i++)
            {
                if (fields[i] is CheckBox checkBox)
                {
                    checkBox.Checked = bool.Parse(values[i]);
                }
                else if (fields[i] is NumericUpDown numericUpDown)
                {
                    numericUpDown.Value = decimal.Parse(values[i], CultureInfo.InvariantCulture);
                }
                else
                {
                    fields[i].Text = values[i];
                }
            }
            form.AcceptButton.PerformClick();
            return true;
        }

        private static void PrintRibbon(UIControlledApplication uiApplication)
        {
            foreach (var tab in ComponentManager.Ribbon.Tabs)
            {
                Console.WriteLine($"Tab \"{tab.Title}\"");
                foreach (var panel in uiApplication.GetRibbonPanels(tab.Id))
                {
                    Console.WriteLine($"  Panel \"{panel.Name}\"");
                    foreach (var item in panel.GetItems())
                    {
                        PrintItem(item, "    ");
                    }
                }
            }
        }

        private static void PrintItem(Autodesk.Revit.UI.RibbonItem item, string indent)
        {
            var hidden = item.Visible ? "" : " (hidden)";
            if (item is PushButton pushButton)
            {
                Console.WriteLine($"{indent}Button \"{pushButton.ItemText}\"{hidden} -> {pushButton.ClassName}");
            }
            else if (item is PulldownButton pulldownButton)
            {
                Console.WriteLine($"{indent}Pulldown \"{pulldownButton.ItemText}\"{hidden}");
                foreach (var child in pulldownButton.GetItems())
                {
                    PrintItem(child, indent + "  ");
                }
            }
        }

        private static IEnumerable<PushButton> GetButtons(UIControlledApplication uiApplication)
        {
            var items = ComponentManager.Ribbon.Tabs.SelectMany(x => uiApplication.GetRibbonPanels(x.Id)).SelectMany(x => x.GetItems()).ToList();
            return items.OfType<PushButton>().Concat(items.OfType<PulldownButton>().SelectMany(x => x.GetItems()));
        }

        /// <summary>
        /// Runs the command of the button whose name is given, or ends with "." and the given name.
        /// </summary>
        private static void RunCommand(UIControlledApplication uiApplication, string name)
        {
            var button = GetButtons(uiApplication).FirstOrDefault(x => x.Name == name || x.Name.EndsWith("." + name));
            if (button == null)
            {
                Console.WriteLine($"{name}: there is no such button");
                return;
            }

            Console.WriteLine($"{name}:");
            try
            {
                var command = (IExternalCommand)Activator.CreateInstance(Assembly.LoadFrom(button.AssemblyName).GetType(button.ClassName, true));
                var message = string.Empty;
                var result = command.Execute(new ExternalCommandData() { Application = new UIApplication() }, ref message, new ElementSet());
                Console.WriteLine($"  Result: {result}" + (string.IsNullOrEmpty(message) ? "" : $", message: {message}"));
            }
            catch (Exception e)
            {
                Console.WriteLine($"  Failed: {e}");
            }
        }
    }
}
