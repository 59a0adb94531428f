// Stand-in of the Revit API (Autodesk.Revit.UI): the add-in's entry points, the application objects the host hands in,
// the commands' context, the open document and what the user selects and picks. Members marked "host side" are what the
// host stand-in calls; an add-in does not.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    /// <summary>
    /// The running host as a command sees it.
    /// </summary>
    public class UIApplication
    {
        /// <summary>
        /// Host side: the document open in the active view.
        /// </summary>
        public UIDocument ActiveUIDocument { get; set; }

        /// <summary>
        /// The host application of the documents.
        /// </summary>
        public Application Application => ActiveUIDocument?.Document.Application;
    }

    /// <summary>
    /// An open document with its selection.
    /// </summary>
    public class UIDocument
    {
        /// <summary>
        /// Host side.
        /// </summary>
        public UIDocument(UIApplication application, Document document)
        {
            Application = application;
            Document = document;
        }

        public UIApplication Application { get; }

        public Document Document { get; }

        public Selection.Selection Selection { get; } = new Selection.Selection();
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    /// <summary>
    /// The host as an add-in sees it while starting and shutting down: it builds the ribbon and raises Idling.
    /// </summary>
    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> _panels = new Dictionary<string, List<RibbonPanel>>();

        /// <summary>
        /// Host side: a new host session starts with an empty ribbon.
        /// </summary>
        public UIControlledApplication()
        {
            Autodesk.Windows.ComponentManager.Ribbon = new Autodesk.Windows.RibbonControl();
        }

        public ControlledApplication ControlledApplication { get; } = new ControlledApplication();

        public event EventHandler<IdlingEventArgs> Idling;

        /// <summary>
        /// Throws when a tab of that name already exists.
        /// </summary>
        public void CreateRibbonTab(string tabName)
        {
            if (Autodesk.Windows.ComponentManager.Ribbon.FindTab(tabName) != null)
                throw new ArgumentException($"The tab '{tabName}' already exists.");
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = tabName, Title = tabName });
        }

        /// <summary>
        /// Throws when the tab does not exist or already holds a panel of that name.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var tab = Autodesk.Windows.ComponentManager.Ribbon.FindTab(tabName)
                ?? throw new ArgumentException($"The tab '{tabName}' does not exist.");
            var panels = GetRibbonPanels(tabName);
            if (panels.Any(x => x.Name == panelName))
                throw new ArgumentException($"The panel '{panelName}' already exists in the tab '{tabName}'.");

            var panel = new RibbonPanel(panelName);
            tab.Panels.Add(panel.Panel);
            _panels[tabName] = panels.Concat(new[] { panel }).ToList();
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            return _panels.TryGetValue(tabName, out var panels) ? panels.ToList() : new List<RibbonPanel>();
        }

        /// <summary>
        /// Host side: the host is idle.
        /// </summary>
        public void RaiseIdling()
        {
            Idling?.Invoke(this, new IdlingEventArgs());
        }
    }

    public enum ContextualHelpType
    {
        Url = 1
    }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        public ContextualHelpType HelpType { get; }

        public string HelpPath { get; }
    }

    public enum TaskDialogCommandLinkId
    {
        CommandLink1 = 1001,
        CommandLink2 = 1002
    }

    public enum TaskDialogResult
    {
        None = 0,
        Close = 8
    }

    public class TaskDialog
    {
        private readonly List<Tuple<TaskDialogCommandLinkId, string>> _commandLinks = new List<Tuple<TaskDialogCommandLinkId, string>>();

        public TaskDialog(string title)
        {
            Title = title;
        }

        public string Title { get; }

        public string MainInstruction { get; set; }

        public string MainContent { get; set; }

        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent)
        {
            _commandLinks.Add(Tuple.Create(id, mainContent));
        }

        /// <summary>
        /// Writes the dialog's title and text to the console, as closed by a person who only reads it.
        /// </summary>
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Console.WriteLine($"Dialog \"{title}\": {mainInstruction}");
            return TaskDialogResult.Close;
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs
    {
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType
    {
        Nothing = 0,
        Element = 1,
        PointOnElement = 2,
        Edge = 3,
        Face = 4,
        LinkedElement = 5
    }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);

        bool AllowReference(Reference reference, XYZ position);
    }

    /// <summary>
    /// The elements the user has selected, and what the user picks when asked.
    /// </summary>
    public class Selection
    {
        private List<ElementId> _elementIds = new List<ElementId>();

        /// <summary>
        /// Host side: what the user picks, in turn, when asked to pick.
        /// </summary>
        public Queue<Reference> UserPicks { get; } = new Queue<Reference>();

        public ICollection<ElementId> GetElementIds() => _elementIds.ToList();

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            _elementIds = elementIds.ToList();
        }

        /// <summary>
        /// The user's next pick that the filter allows: an element, or with a point a reference too; the filter refuses
        /// the others. With nothing more picked, the user has cancelled.
        /// </summary>
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            while (UserPicks.Count > 0)
            {
                var pick = UserPicks.Dequeue();
                var document = pick.Document;
                if (selectionFilter.AllowElement(document.GetElement(pick))
                    && (objectType == ObjectType.Element || selectionFilter.AllowReference(pick, pick.GlobalPoint)))
                    return pick;
            }
            throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user cancelled the pick.");
        }
    }
}
