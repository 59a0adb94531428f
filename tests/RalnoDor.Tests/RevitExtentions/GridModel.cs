using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalnoDor.Revit.Extentions.Common.Forms;
using RalnoDor.Tests.ElementUtils;

namespace RalnoDor.Tests.RevitExtentions
{
    /// <summary>
    /// A project whose origin stands at (100, 200, 50) of the survey, turned by 30°; levels at 0, 10 and 20; on the
    /// first a wall and a beam, each with a length "Elevation" and a text "Comments", and a structural column up to the
    /// second. The host has it open; a grid lists the elements by id, a row each.
    /// </summary>
    public class GridModel
    {
        public delegate bool GridReader(ref Category category, ref string parameterName, ref List<Element> elements, ref DataGridView grid, Document document);

        public readonly Document Document = new Document();
        public readonly UIApplication Application = new UIApplication();
        public readonly Level Level1, Level2;
        public readonly Wall Wall;
        public readonly FamilyInstance Beam, Column;
        public readonly DataGridView Grid = new DataGridView() { AllowUserToAddRows = false };

        public GridModel()
        {
            Application.ActiveUIDocument = new UIDocument(Application, Document);
            Document.ActiveProjectLocation.OriginPosition = new ProjectPosition(100, 200, 50, Math.PI / 6);
            Level1 = Document.AddElement(new Level() { Name = "Level 1", Elevation = 0 });
            Level2 = Document.AddElement(new Level() { Name = "Level 2", Elevation = 10 });
            Document.AddElement(new Level() { Name = "Level 3", Elevation = 20 });
            Wall = Add(new Wall() { Location = new LocationCurve(Line.CreateBound(new XYZ(3, 4, 2), new XYZ(13, 4, 2))) }, BuiltInCategory.OST_Walls).WithBox(new XYZ(3, 4, 2), new XYZ(13, 5, 5));
            Beam = Add(new FamilyInstance(Model.Symbol(Document, "Beam", "300x600")), BuiltInCategory.OST_StructuralFraming).WithBox(new XYZ(0, 0, 8), new XYZ(10, 1, 9));
            Column = Add(new FamilyInstance(Model.Symbol(Document, "Column", "400x400")) { Location = new LocationPoint(new XYZ(-3, 4, 0)) }, BuiltInCategory.OST_StructuralColumns);
            Column.AddParameter(new Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, Level1.Id));
            Column.AddParameter(new Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, Level2.Id));
            Column.AddParameter(new Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, 1.0));
            Column.AddParameter(new Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, -1.0));
            Grid.Columns.Add("Id", "Id");
            Grid.Columns.Add("Elevation", "Elevation");
            Grid.Columns.Add("Comments", "Comments");
            foreach (var element in new Element[] { Wall, Beam, Column })
                Grid.Rows.Add(element.Id.IntegerValue, 0.0, "");
            new Form().Controls.Add(Grid);
        }

        public double Elevation(Element element) => element.LookupParameter("Elevation").AsDouble();

        /// <summary>
        /// Selects the cells given as (row, column name) and has the reader read the grid: whether it takes the
        /// selection, and the category's name, the parameter and the elements it gives.
        /// </summary>
        public (bool Taken, string Category, string Parameter, List<Element> Elements) Read(GridReader reader, params (int Row, string Column)[] cells)
        {
            Grid.ClearSelection();
            foreach (var cell in cells)
                Grid.Rows[cell.Row].Cells[cell.Column].Selected = true;
            Category category = null;
            string parameterName = null;
            var elements = new List<Element>();
            var grid = Grid;
            var taken = reader(ref category, ref parameterName, ref elements, ref grid, Document);
            return (taken, category?.Name, parameterName, elements);
        }

        /// <summary>
        /// Answers a picker as a person would: chooses the row of the name given, or types the name, and clicks OK;
        /// the names a picker offers are added to offered.
        /// </summary>
        public static bool Choose(Form form, string name, List<string> offered = null)
        {
            if (form is FormShowData data)
            {
                var rows = data.dataGrid.Rows.Cast<DataGridViewRow>().ToList();
                offered?.AddRange(rows.Select(x => x.Cells["Parameter Name"].Value.ToString()));
                data.dataGrid.ClearSelection();
                rows.First(x => x.Cells["Parameter Name"].Value.ToString() == name).Selected = true;
            }
            else
            {
                form.Controls["textBoxValue"].Text = name;
            }
            form.AcceptButton.PerformClick();
            return true;
        }

        private T Add<T>(T element, BuiltInCategory category) where T : Element
        {
            element.Category = Model.Category(category);
            element.LevelId = Level1.Id;
            element.AddParameter(new Parameter("Elevation", 0.0, null, SpecTypeId.Length));
            element.AddParameter(new Parameter("Comments", ""));
            return Document.AddElement(element);
        }
    }
}
