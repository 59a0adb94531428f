/*
 * Holds one sort-mark numbering setup for a Revit category and a target parameter, and reads and
 * writes it as XML. SMConfig keeps the group, number, subnumber and sort parameter lists, the mark
 * layout, three element-filter slots and the option flags. Fields marked XmlIgnore, such as
 * PredefinedParameters and NumberingType, live only at runtime, so Load and DeSerialize put the
 * target parameter name back after reading. SetData must run before any model interaction, because
 * it supplies the UIApplication and raises Toleration to its minimum. PickSortCurves then asks the
 * user for model curves and gives each nearby element a curve-and-position key, which
 * GetPickSortCurvesDataMark looks up and whose presence also switches CorrectTableData on; SMMark,
 * SMConfigMark and SMConfigMarkPart describe marks as ordered text and parameter parts, and SMEnum
 * is the XML-serializable base for per-value tables.
 */
using Ac.Gui;
using Ac.Mui;
using Ac.ProgressBar;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RalnoDor.ElementUtils;
using RalnoDor.Geometry;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Controls;
using RalnoDor.Revit.UnitUtilities;
using RalnoDor.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config
{
    #region SMConfig

    #region Class declaration

    /// <summary>
    /// XmlSerializer writes the public fields and read/write properties and calls the parameterless
    /// constructor when reading. Members marked XmlIgnore therefore come back as fresh constructor
    /// defaults after a load, not as the values that were saved.
    /// </summary>
    [Serializable()]
    public class SMConfig : Repository.Configuration.Interfaces.IConfiguration
    {
        public SmConfigType Type { get; set; }

        private string _configurationName = "WEEE";

        /// <summary>
        /// ConfigurationGUID and GUID read and write the same backing field, so setting either one
        /// changes both, and a save writes the same value under both names.
        /// </summary>
        public string ConfigurationGUID
        {
            get
            {
                return _configurationGUID;
            }
            set
            {
                _configurationGUID = value;
            }
        }

        public string GUID
        {
            get
            {
                return _configurationGUID;
            }
            set
            {
                _configurationGUID = value;
            }
        }

        public string ConfigurationName
        {
            get
            {
                return _configurationName;
            }
            set
            {
                _configurationName = value;
            }
        }

        /// <summary>
        /// Starts empty, but each constructor replaces it with a new GUID. During deserialization
        /// that fresh GUID stays only if the XML carries no stored value.
        /// </summary>
        private string _configurationGUID = "";

        /// <summary>
        /// GroupBy, NumberBy and SubNumberBy are pruned against the AvailableParametersForNumberBy
        /// list in FixAndRemoveNonAvailableParams. SortBy is pruned against the larger
        /// AvailableParametersForSortBy list.
        /// </summary>
        public SMParameters ParamsGroupBy = new SMParameters();
        public SMParameters ParamsNumberBy = new SMParameters();
        public SMParameters ParamsSubNumberBy = new SMParameters();
        public SMParameters ParamsSortBy = new SMParameters();
        public bool DescendingSort { get; set; } = false;
        public SMParameter ConfigurationParameter { get; set; }
        /// <summary>
        /// Filled by the category constructor; -1 marks "no category". CategoryName goes into the
        /// file name built by GetName, and GetBuildInParameters compares CategoryId with the column
        /// categories.
        /// </summary>
        public string CategoryName = "Unknown";
        public int CategoryId = -1;
        public bool ExcludeVoidElements { get; set; } = false;
        /// <summary>
        /// Replaced in the constructor by an instance built with a reference back to this
        /// configuration. IsConfigurableParameter looks parameter IDs up in it.
        /// </summary>
        public SMEnums Enums = new SMEnums();

        private List<SMFilter> _elementsFilter;

        /// <summary>
        /// Clear EmptyFilter and set data about filter params;
        /// </summary>
        public List<SMFilter> ElementsFilter
        {
            get
            {
                //Clear empty filters
                if (!_elementsFilter.IsNullOrEmptyIList())
                {
                    // A filter counts as blank only when both its FilterBy GUID and its criteria
                    // GUID are blank. A filter with just one of the two set is kept.
                    _elementsFilter.RemoveAll(x => string.IsNullOrWhiteSpace(x.FilterByGuid) && string.IsNullOrWhiteSpace(x.FilterCriteriaGuid));
                }

                // The getter always hands back exactly three filter slots: blank entries (no
                // FilterBy and no criteria) are dropped first, a list with more than three
                // survivors is discarded whole, and anything shorter than three is padded with
                // fresh empty filters up to three. So one blank and two real filters become two real
                // filters plus one new empty one; callers must keep the
                // three-slot layout intact.
                if (_elementsFilter?.Count > 3)
                {
                    // After this clear, the padding below turns the list into three new empty
                    // filters, so all stored filters are lost.
                    _elementsFilter.Clear();
                }

                if (_elementsFilter.IsNullOrEmptyIList() || _elementsFilter.Count < 3)
                {
                    // Also covers a null backing list, such as on a new object before any filters
                    // were assigned.
                    _elementsFilter = _elementsFilter ?? new List<SMFilter>();
                    while (_elementsFilter.Count < 3)
                    {
                        _elementsFilter.Add(new SMFilter());
                    }
                }

                return _elementsFilter;
            }
            set
            {
                _elementsFilter = value;
            }
        }

        /// <summary>
        /// Saved in the XML with the other public fields; it defaults to true, while
        /// DoNotNumberTheOnlyItemInGroup below defaults to false.
        /// </summary>
        public bool DoNotSubNumberTheOnlyItemInGroup = true;

        /// <summary>
        /// Not saved, so each construction and each load gets a fresh set. The sort-mark
        /// parameter's InternalName has to be set again afterwards, which the category constructor,
        /// DeSerialize and Load do.
        /// </summary>
        [XmlIgnoreAttribute()]
        public SMPredefinedParameters PredefinedParameters = new SMPredefinedParameters();

        /// <summary>
        /// Not saved, so a loaded configuration holds the enum's default value until it is
        /// assigned. AvailableParametersForMark and GetBuildInParameters branch on it.
        /// </summary>
        [XmlIgnoreAttribute()]
        public SMNumberingType NumberingType;
        /// <summary>
        /// A length in Revit API units, saved in the XML. PickSortCurves uses it as the largest
        /// allowed distance between an element's location point and its projection on a picked
        /// curve. SetData raises it to at least 10 mm.
        /// </summary>
        public double Toleration;

        //calculation & help members
        [XmlIgnoreAttribute()]
        public List<SortCurvesData> SortCurves = null;

        //calculation & help members
        [XmlIgnoreAttribute()]
        private UIApplication _uiApp = null;

        public bool DoNotNumberTheOnlyItemInGroup = false;
        public bool NonCompactSorting = false;
        public bool UseProjectUnitRounding = false;
        public bool ClearSortingDataForElements = false;
        public bool KeepMarkValue = false;

        #endregion Class declaration

        public SMConfig()
        {
            Enums = new SMEnums(this);
            Mark = new SMMark();
            _configurationGUID = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Runs the parameterless constructor first, so Enums, Mark and the GUID exist before the
        /// category and parameter name are applied.
        /// </summary>
        public SMConfig(Category category, string parameterName)
            : this()
        {
            PredefinedParameters.ParameterSortMark.InternalName = parameterName;
            CategoryName = category.Name;
            CategoryId = category.Id.IntegerValue;
        }

        //get configuration fileName
        public string GetConfigurationFileName()
        {
            return GetConfigurationFileName(ConfigurationName);
        }

        //get configuration fileName
        public string GetConfigurationFileName(string configName)
        {
            // Only appends the extension; for example, a configuration named "Doors" maps to
            // "Doors.xml".
            return configName + ".xml";
        }

        public static string GetParameterNameFormFileName(string fileName)
        {
            string s = "";
            try
            {
                try
                {
                    // Both .* groups are greedy, so Category takes as much as it can, and
                    // ParameterName is the text after the last hyphen before ".xml". For example,
                    // "...SMConfig-Walls-My-Mark.xml" gives "Mark". The method returns the first
                    // match, or an empty string when nothing matches.
                    string patern = "CCS.(?<CompactMode>.*).SortMark.Config.SMConfig-(?<Category>.*)-(?<ParameterName>.*)\\.xml";

                    Regex regex = new Regex(patern);

                    foreach (Match match in regex.Matches(fileName))
                    {
                        return match.Groups["ParameterName"].Value;
                    }
                }
                catch
                {
                }
            }
            catch
            {
            }

            return s;
        }

        public static string GetParameterNameFormFileNameWAllPlus(string fileName)
        {
            string s = "";
            try
            {
                try
                {
                    // Tried first for names that carry an extra segment.
                    // "...SMConfig-Walls-Mark-A.xml" yields ParameterName "Mark" and
                    // AdditionalText "A". A name with only Category and ParameterName has too few
                    // hyphens to match, so it falls through to the next pattern.
                    string patern = "PelreLia.Revit.BID.SortMark.Config.SMConfig-(?<Category>.*)-(?<ParameterName>.*)-(?<AdditionalText>.*)\\.xml";
                    Regex regex = new Regex(patern);
                    foreach (Match match in regex.Matches(fileName))
                    {
                        return match.Groups["ParameterName"].Value;
                    }

                    // The plain two-segment form that GetName produces.
                    // "...SMConfig-Walls-Mark.xml" yields "Mark". Like the first pattern, it is
                    // searched anywhere in the full path.
                    patern = "PelreLia.Revit.BID.SortMark.Config.SMConfig-(?<Category>.*)-(?<ParameterName>.*)\\.xml";
                    regex = new Regex(patern);
                    foreach (Match match in regex.Matches(fileName))
                    {
                        return match.Groups["ParameterName"].Value;
                    }
                }
                catch
                {
                }

                try
                {
                    // Last fallback, applied only to the file name part. The match starts at the
                    // first hyphen and runs greedily to ".xml", so "Other-Walls-Mark.xml" gives
                    // "Walls-Mark".
                    string patern = "-(?<ParameterName>.*)\\.xml";
                    Regex regex = new Regex(patern);
                    foreach (Match match in regex.Matches(Path.GetFileName(fileName)))
                    {
                        return match.Groups["ParameterName"].Value;
                    }
                }
                catch
                {
                }
            }
            catch
            {
            }

            return s;
        }

        public void Save(string fullPath)
        {
            var namespaces = new XmlSerializerNamespaces();
            // An empty prefix mapped to an empty namespace keeps the default xsi and xsd namespace
            // declarations out of the root element.
            namespaces.Add("", "");
            XmlSerializer x = new XmlSerializer(typeof(SMConfig));

            // FileMode.Create replaces an existing file of the same name.
            FileStream fs = new FileStream(fullPath, FileMode.Create);
            x.Serialize(fs, this, namespaces);
            fs.Close();
        }

        /// <summary>
        /// Remove Params that are currently not available.
        /// </summary>
        public void FixAndRemoveNonAvailableParams(SMParameters smParams)
        {
            // Each call builds a new list. Group, number and subnumber share the number-by set,
            // which holds the same items as the group-by set. The mark is checked against the full
            // set, not the used-only set.
            ParamsGroupBy.FixAndRemoveNonAvailable(AvailableParametersForNumberBy(smParams));
            ParamsNumberBy.FixAndRemoveNonAvailable(AvailableParametersForNumberBy(smParams));
            ParamsSubNumberBy.FixAndRemoveNonAvailable(AvailableParametersForNumberBy(smParams));
            ParamsSortBy.FixAndRemoveNonAvailable(AvailableParametersForSortBy(smParams));
            Mark.FixAndRemoveNonAvailable(AvailableParametersForMark(smParams, false));
        }

        /// <summary>
        /// Element parameters plus level name, level number, level elevation and host level. It
        /// holds the same items as AvailableParametersForNumberBy.
        /// </summary>
        public SMParameters AvailableParametersForGroupBy(SMParameters elementParams)
        {
            SMParameters availableParams = new SMParameters();
            availableParams.AddRange(elementParams);
            availableParams.Add(PredefinedParameters.ParameterLevelName);
            availableParams.Add(PredefinedParameters.ParameterLevelNumber);
            availableParams.Add(PredefinedParameters.ParameterLevelElevation);
            availableParams.Add(PredefinedParameters.ParameterHostLevel);

            return availableParams;
        }

        public SMParameters AvailableParametersForNumberBy(SMParameters elementParams)
        {
            SMParameters availableParams = new SMParameters();
            availableParams.AddRange(elementParams);
            availableParams.Add(PredefinedParameters.ParameterLevelName);
            availableParams.Add(PredefinedParameters.ParameterLevelNumber);
            availableParams.Add(PredefinedParameters.ParameterLevelElevation);
            availableParams.Add(PredefinedParameters.ParameterHostLevel);

            return availableParams;
        }

        /// <summary>
        /// Adds the six signed position axes to the level parameters. The model-lines parameter is
        /// offered only after SetSortByLines(true), and host level comes last.
        /// </summary>
        public SMParameters AvailableParametersForSortBy(SMParameters elementParams)
        {
            SMParameters availableParams = new SMParameters();
            availableParams.AddRange(elementParams);
            availableParams.Add(PredefinedParameters.ParameterLevelName);
            availableParams.Add(PredefinedParameters.ParameterLevelNumber);
            availableParams.Add(PredefinedParameters.ParameterLevelElevation);

            availableParams.Add(PredefinedParameters.ParameterPositionX);
            availableParams.Add(PredefinedParameters.ParameterPositionMinusX);
            availableParams.Add(PredefinedParameters.ParameterPositionY);
            availableParams.Add(PredefinedParameters.ParameterPositionMinusY);
            availableParams.Add(PredefinedParameters.ParameterPositionZ);
            availableParams.Add(PredefinedParameters.ParameterPositionMinusZ);
            if (_setSortByLines)
            {
                availableParams.Add(PredefinedParameters.ParameterByModelLines);
            }
            availableParams.Add(PredefinedParameters.ParameterHostLevel);

            return availableParams;
        }

        public SMParameters AvailableParametersForMark(SMParameters elementParams, bool onlyUsedParams)
        {
            // The used-only form ignores elementParams. It puts the sort-mark number first, then
            // the subnumber only for structural subnumbering, then every parameter from the four
            // configured lists once each.
            if (onlyUsedParams)
            {
                SMParameters usedParams = new SMParameters();
                usedParams.AddRangeIfNotContains(ParamsGroupBy);
                usedParams.AddRangeIfNotContains(ParamsNumberBy);
                usedParams.AddRangeIfNotContains(ParamsSubNumberBy);
                usedParams.AddRangeIfNotContains(ParamsSortBy);

                SMParameters availableParams = new SMParameters();
                availableParams.Add(PredefinedParameters.ParameterSortMarkNumber);
                if (NumberingType == SMNumberingType.StructuralSubnumberingAndMarking)
                {
                    availableParams.Add(PredefinedParameters.ParameterSortMarkSubNumber);
                }

                availableParams.AddRangeIfNotContains(usedParams);

                return availableParams;
            }
            else
            {
                // The full form lists element parameters, the three level parameters, the
                // sort-mark number and host level, and adds the subnumber only for structural
                // subnumbering.
                SMParameters availableParams = new SMParameters();
                availableParams.AddRange(elementParams);
                availableParams.Add(PredefinedParameters.ParameterLevelName);
                availableParams.Add(PredefinedParameters.ParameterLevelNumber);
                availableParams.Add(PredefinedParameters.ParameterLevelElevation);

                availableParams.Add(PredefinedParameters.ParameterSortMarkNumber);
                availableParams.Add(PredefinedParameters.ParameterHostLevel);
                if (NumberingType == SMNumberingType.StructuralSubnumberingAndMarking)
                {
                    availableParams.Add(PredefinedParameters.ParameterSortMarkSubNumber);
                }

                return availableParams;
            }
        }

        public bool IsConfigurableParameter(SMParameter param)
        {
            // Function and structural usage count as configurable only when they carry a
            // display-name postfix. Any other parameter counts as configurable only if Enums has
            // an entry under its ID.
            if (param.ID() == PredefinedParameters.ParameterFunction.ID() || param.ID() == PredefinedParameters.ParameterStructuralUsage.ID())
            {
                return !string.IsNullOrWhiteSpace(param.DisplayNamePostfix);
            }

            return Enums.ContainsKey(param.ID());
        }

        /// <summary>
        /// For example, structural marking on a structural column gives material type and usage,
        /// the twelve common entries and instance length, fifteen parameters in all. Wall
        /// subnumbering adds only Function before the common twelve.
        /// </summary>
        public SMParameters GetBuildInParameters()
        {
            SMParameters buildInParams = new SMParameters();

            if (NumberingType == SMNumberingType.StructuralSubnumberingAndMarking || NumberingType == SMNumberingType.StructuralMarking)
            {
                buildInParams.Add(PredefinedParameters.ParameterStructuralMaterialType);
                buildInParams.Add(PredefinedParameters.ParameterStructuralUsage);
            }

            if (NumberingType == SMNumberingType.WallSubnumberingAndMarking)
            {
                buildInParams.Add(PredefinedParameters.ParameterFunction);
            }

            buildInParams.Add(PredefinedParameters.ParameterFamilyName);
            buildInParams.Add(PredefinedParameters.ParameterTypeName);
            buildInParams.Add(PredefinedParameters.ParameterElementId);
            buildInParams.Add(PredefinedParameters.ParameterElementUniqueId);
            buildInParams.Add(PredefinedParameters.ParameterHostFamilyName);
            buildInParams.Add(PredefinedParameters.ParameterHostTypeName);
            buildInParams.Add(PredefinedParameters.ParameterHostMark);
            buildInParams.Add(PredefinedParameters.ParameterHostOffset);
            buildInParams.Add(PredefinedParameters.ParameterHostElementId);
            buildInParams.Add(PredefinedParameters.ParameterSpaceName);
            buildInParams.Add(PredefinedParameters.ParameterSpaceNumber);
            buildInParams.Add(PredefinedParameters.ParameterSpaceZoneName);

            if (CategoryId == (int)BuiltInCategory.OST_Columns || CategoryId == (int)BuiltInCategory.OST_StructuralColumns)
            {
                buildInParams.Add(PredefinedParameters.ParameterInstanceLenght);
            }

            return buildInParams;
        }

        /// <summary>
        /// Pick sorting curve in model.
        /// </summary>
        public void PickSortCurves(List<Element> _elements)
        {
            // The progress display is hidden while the user picks in the model and shown again
            // once picking ends.
            Progress.Hide();
            // Each call starts a new list, so curves and element keys from an earlier call are
            // dropped.
            SortCurves = new List<SortCurvesData>();

            while (true)
            {
                // A null result ends the loop. This happens on Esc, when the picked element is not
                // a ModelCurve, or when an exception is caught in GetElementFromRvt.
                ModelCurve curveElement = GetElementFromRvt() as ModelCurve;

                if (curveElement == null)
                {
                    break;
                }

                // Picking a curve that is already in the list changes nothing; its elements are
                // not worked out again.
                if (SortCurves.Where(item => item.Curve.UniqueId == curveElement.UniqueId).Count() == 0)
                {
                    Curve curve = curveElement.GetLocationCurveCurve();

                    SortCurvesData sortCurveData = new SortCurvesData();
                    SortCurves.Add(sortCurveData);
                    // The curve's 0-based pick order. Because the new entry was just appended,
                    // this equals Count - 1.
                    int indexToSet = SortCurves.IndexOf(sortCurveData);
                    sortCurveData.Curve = curveElement;

                    sortCurveData.Elements = new List<ElementData>();

                    XYZ startPoint = curve.GetEndPoint(0);
                    // For each element, this takes its location point, the point returned by
                    // GetPointProjected on the curve, the distance between those two points, and
                    // the distance from end 0 to the projected point. A missing point or
                    // projection scores Toleration * 2, which always fails the filter. Elements
                    // are ordered by distance from the start and kept only when within Toleration.
                    // One element can end up on several curves.
                    var orderedDists = _elements.Select(item => new { item, lp = item.GetLocationPointPoint() }).
                        Select(a => new { a, pp = curve.GetPointProjected(a.lp) }).
                        Select(a => new { a, dist = a.a.lp == null || a.pp == null ? Toleration * 2 : a.a.lp.DistanceTo(a.pp) }).
                        Select(a => new { a, distFromStart = startPoint == null || a.a.pp == null ? Toleration * 2 : startPoint.DistanceTo(a.a.pp) }).
                        OrderBy(a => a.distFromStart).Where(a => a.a.dist <= Toleration).Select(a => a.a.a.a.item);

                    int subIndexToSet = -1;
                    //Establish SMMark value for each element
                    foreach (var item in orderedDists)
                    {
                        subIndexToSet++;
                        // Both indexes are zero-padded to five digits, so text order matches
                        // numeric order up to 99999. For example, the third element along the
                        // second picked curve gets "00001-00002".
                        string newSMmark = indexToSet.ToString("00000") + "-" + subIndexToSet.ToString("00000");

                        ElementData elemData = new ElementData();
                        elemData.Element = item;
                        elemData.ElementUID = item.UniqueId;
                        elemData.SMmark = newSMmark;

                        sortCurveData.Elements.Add(elemData);
                    }
                }
            }

            Progress.Show(false);
        }

        public Element GetElementFromRvt()
        {
            try
            {
                // The already-picked curves are selected again before the prompt, so the user can
                // see which curves are taken.
                _uiApp.ActiveUIDocument.ClearSelection();

                if (SortCurves != null)
                {
                    List<ElementId> previousIDSelection = new List<ElementId>();
                    foreach (var lSortCurveData in SortCurves)
                    {
                        if (lSortCurveData != null && lSortCurveData.Curve != null)
                        {
                            previousIDSelection.Add(lSortCurveData.Curve.Id);
                        }
                    }

                    _uiApp.ActiveUIDocument.SelectElements(previousIDSelection, false);
                }

                _uiApp.ActiveUIDocument.RegenerateWithRefreshActiveView();

                // SMModelCurvesFilter limits what can be picked. Any exception raised while
                // prompting ends in a null return through the catch below.
                Element pickedObject = _uiApp.ActiveUIDocument.PromptUserToSelectInModel(ObjectType.Element, new SMModelCurvesFilter(this), "Select Model Curve. <Esc> for end selection.", false);

                if (pickedObject != null && pickedObject is ModelCurve)
                {
                    return pickedObject;
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        public void SetData(UIApplication uiApp)
        {
            _uiApp = uiApp;

            // For example, a new configuration with Toleration 0 leaves here holding the API
            // length of 10 mm. A larger stored value is kept.
            double min = 10.0.DUT_MILLIMETERS_ToApi();
            if (Toleration <= min)
            {
                Toleration = min;
            }
        }

        public string GetPickSortCurvesDataMark(Element element)
        {
            try
            {
                // Curves are searched in pick order, so an element near several curves gets the
                // key from the earliest picked one. A null return means no key was found, or
                // SortCurves is still null.
                ElementData elementData = SortCurves.SelectMany(item => item.Elements).Where(a => a.ElementUID == element.UniqueId).Select(a => a).FirstOrDefault();

                if (elementData != null)
                {
                    return elementData.SMmark;
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        public SortCurvesData GetPickSortCurvesDataItem(Element modelCurve)
        {
            try
            {
                // Matches on the curve element's UniqueId and returns the first entry, or null
                // when none matches or lookup fails.
                var SortCurveData = SortCurves.Where(item => item.Curve.UniqueId == modelCurve.UniqueId).FirstOrDefault();

                if (SortCurveData != null)
                {
                    return SortCurveData;
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        public void CorrectTableData(ref DataTable table, SMParameters smParameters)
        {
            try
            {
                if (SortCurves != null)
                {
                    //remove null values from table if only one param
                    if (smParameters.Count == 1)
                    {
                        // The column name is the parameter ID in square brackets, as the DataView
                        // filter syntax needs for names that are not simple identifiers.
                        string filter = "[" + smParameters[0].ID().Value + "] IS NULL";
                        DataView view = new DataView(table, filter, "", DataViewRowState.CurrentRows);
                        // The count is taken before deleting. Each delete removes a row from the
                        // filtered view, so the next matching row moves to index 0.
                        int count = view.Count;
                        for (int i = 0; i < count; i++)
                        {
                            view.Delete(0);
                        }
                        // Commits the deletions, so the marked rows leave the table itself.
                        table.AcceptChanges();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        public void SetTolerationText(ref SMParameterCollector smParameterCollector)
        {
            try
            {
                // Shows Toleration in the document's visible length format. It needs SetData to
                // have set _uiApp; otherwise the text box is left unchanged.
                smParameterCollector.tbTolerance.Text = MyUnit.ConvertLengthFromApiToVisibleStringValue(Toleration, _uiApp.ActiveUIDocument.Document);
            }
            catch (Exception ex)
            {
            }
        }

        public void SetToleration(System.Windows.Forms.TextBox ctrl)
        {
            try
            {
                // When the text cannot be converted, Toleration keeps its old value. Unlike
                // SetData, this does not enforce the 10 mm minimum.
                Toleration = MyUnit.ConvertLengthToApiFromVisibleStringValue(ctrl.Text, _uiApp.ActiveUIDocument.Document);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Runtime-only switch, read by AvailableParametersForSortBy to decide whether sorting by
        /// model lines is offered.
        /// </summary>
        [XmlIgnoreAttribute()]
        private bool _setSortByLines = false;

        public void SetSortByLines(bool setSortByLines)
        {
            _setSortByLines = setSortByLines;
        }

        public static string GetName(string categoryName, string parameterName)
        {
            // For example, "Walls" and "Mark" give "...SMConfig-Walls-Mark.xml", and
            // GetParameterNameFormFileNameWAllPlus parses that name back to "Mark".
            return "PelreLia.Revit.BID.SortMark.Config.SMConfig-" + categoryName + "-" + parameterName + ".xml";
        }

        public string GetName()
        {
            return GetName(CategoryName, PredefinedParameters.ParameterSortMark.InternalName);
        }

        public static string GetCompactModeFromFileName(string fileName)
        {
            string s = "";
            try
            {
                try
                {
                    // Uses the same pattern as GetParameterNameFormFileName but returns the
                    // CompactMode segment, or an empty string when nothing matches.
                    string patern = "CCS.(?<CompactMode>.*).SortMark.Config.SMConfig-(?<Category>.*)-(?<ParameterName>.*)\\.xml";
                    Regex regex = new Regex(patern);
                    foreach (Match match in regex.Matches(fileName))
                    {
                        return match.Groups["CompactMode"].Value;
                    }
                }
                catch
                {
                }
            }
            catch
            {
            }
            return s;
        }

        [XmlIgnoreAttribute()]

        public static string ElementDataParameterName = "BID_SortMark_Data";
        /// <summary>
        /// Saved in the XML and created empty in the constructor. FixAndRemoveNonAvailableParams
        /// prunes parameter parts from it.
        /// </summary>
        public SMMark Mark;

        public static SMConfig DeSerialize(string content, string parameterName)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SMConfig));

            StringReader sr = new StringReader(content);

            SMConfig config = xmlSerializer.Deserialize(sr) as SMConfig;

            // PredefinedParameters is not in the XML, so the target parameter name has to be
            // restored here from the caller.
            config.PredefinedParameters.ParameterSortMark.InternalName = parameterName;

            return config;
        }

        public string Serialize()
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", "");
            XmlSerializer xs = new XmlSerializer(typeof(SMConfig));

            string xmlString;
            var output = new StringWriter();
            // Writing through a StringWriter makes the XML declaration name UTF-16, and the same
            // empty-namespace setting as Save(fullPath) is used.
            xs.Serialize(output, this, namespaces);
            xmlString = output.ToString();
            return xmlString;
        }

        public void Save()
        {
            // Writes under the category-and-parameter name from GetName, which is the same name
            // Load reads.
            string fileName = RalnoDor.Utilities.AppDomainUtils.ApplicationData.GetFileName(GetName(), true);

            Save(fileName);
        }

        public static SMConfig Load(string categoryName, string parameterName, string defaultConfigurationPath = null, BuiltInCategory builtInCategory = (BuiltInCategory)(-1))
        {
            SMConfig obj = null;
            try
            {
                bool isAllUser = false;

                string name = GetName(categoryName, parameterName);

                // At most two reads happen. The user file is read first. If it is missing and a
                // default path is given, Check4Default copies the category default into place and
                // the loop reads again. For example, with OST_Walls and no user file,
                // "<path>/OST_Walls.xml" is copied and then loaded.
                do
                {
                    obj = RalnoDor.Utilities.AppDomainUtils.ApplicationData.DeserializeXml(typeof(SMConfig), name) as SMConfig;

                    if (obj != null || string.IsNullOrEmpty(defaultConfigurationPath) || isAllUser)
                    {
                        break;
                    }

                    isAllUser = true;

                } while (Check4Default(defaultConfigurationPath, name, builtInCategory));

                // When nothing could be loaded, obj is null here; the exception from this line is
                // caught and the method returns null.
                obj.PredefinedParameters.ParameterSortMark.InternalName = parameterName;
            }
            catch (Exception ex)
            {
            }
            return obj;
        }

        /// <summary>
        /// Copies the default configuration of the category, if one exists.
        /// </summary>
        /// <param name="defaultConfigurationPath">The default configuration path.</param>
        /// <param name="name">The configuration file name.</param>
        /// <param name="builtInCategory">The category.</param>
        /// <returns></returns>
        private static bool Check4Default(string defaultConfigurationPath, string name, BuiltInCategory builtInCategory)
        {
            try
            {
                // The -1 default means no category was given, so there is no default file to look
                // for.
                if (builtInCategory == (BuiltInCategory)(-1))
                {
                    return false;
                }

                string categoryName = builtInCategory.ToString();

                //concatenate the path of the file with the name of the file to be pasted
                string fileModel = Path.Combine(defaultConfigurationPath, categoryName) + ".xml";

                if (!File.Exists(fileModel))
                {
                    return false;
                }

                var fileName = RalnoDor.Utilities.AppDomainUtils.ApplicationData.GetFileName(name, true);
                // Copies without overwriting. If the target already exists, the exception is
                // caught and the method returns false.
                File.Copy(fileModel, fileName);

                return true;
            }
            catch (Exception ex)
            {
            }

            return false;
        }
    }

    #endregion SMConfig

    #region SMMark

    /// <summary>
    /// The marks of a configuration, each made of its parts: texts and parameter values.
    /// </summary>
    [Serializable()]
    public class SMMark : List<SMConfigMark>
    {
        /// <summary>
        /// Removes the parts whose parameter is not among the available.
        /// </summary>
        public void FixAndRemoveNonAvailable(SMParameters availableParams)
        {
            foreach (SMConfigMark mark in this)
            {
                // Only parameter parts can be removed, and text parts always stay. Membership is
                // decided by SMParameters.Contains.
                mark.RemoveAll(part => part.Type == SMConfigMarkPart.PartType.Parameter && !availableParams.Contains(part.Parameter));
            }
        }
    }

    [Serializable()]
    public class SMConfigMark : List<SMConfigMarkPart>
    {
        /// <summary>
        /// A parameter reference kept next to the list of parts. ToControls does not read it.
        /// </summary>
        public SMParameter Parameter = null;

        public void ToControls(List<Control> controls)
        {
            // Control i is paired with part i. Controls beyond the part count are left as they
            // are, and parts beyond the control count are ignored.
            for (int i = 0; i <= controls.Count - 1; i++)
            {
                Control ctrl = controls[i];
                if (i < Count)
                {
                    //part exist for that control
                    SMConfigMarkPart part = this[i];

                    // A TextBox takes only Text parts and a ComboBox takes only Parameter parts.
                    // When the kinds do not match, the control is left unchanged.
                    if (ctrl is System.Windows.Forms.TextBox)
                    {
                        if (part.Type == SMConfigMarkPart.PartType.Text)
                        {
                            System.Windows.Forms.TextBox textBox = ctrl as System.Windows.Forms.TextBox;
                            if (part.Text != null && !string.IsNullOrEmpty(part.Text))
                            {
                                textBox.Text = part.Text;
                            }
                            else
                            {
                                textBox.Text = part.Text;
                            }
                        }
                    }
                    else if (ctrl is System.Windows.Forms.ComboBox)
                    {
                        if (part.Type == SMConfigMarkPart.PartType.Parameter)
                        {
                            System.Windows.Forms.ComboBox comboBox = ctrl as System.Windows.Forms.ComboBox;
                            if (part.Parameter != null)
                            {
                                // The selection relies on the combo box's items treating the new
                                // list item as equal to one of theirs.
                                comboBox.SelectedItem = part.Parameter.ToListBoxItem();
                            }
                            else
                            {
                                comboBox.SelectedItem = null;
                            }
                        }
                    }
                }
            }
        }

        public SMConfigMark() { }

        public SMConfigMark(SMParameter param)
            : this()
        {
            Parameter = param;
        }
    }

    [Serializable()]
    public class SMConfigMarkPart
    {
        public enum PartType
        {
            /// <summary>
            /// NotDefined is the value left by the parameterless constructor, which XmlSerializer
            /// uses before it reads the stored Type.
            /// </summary>
            NotDefined = 0,

            Text,
            Parameter
        }

        public PartType Type = PartType.NotDefined;
        public SMParameter Parameter = null;
        public string Text = null;

        public SMConfigMarkPart() { }

        public SMConfigMarkPart(string text)
        {
            Type = PartType.Text;
            Text = text;
        }

        public SMConfigMarkPart(SMParameter parameter)
        {
            Type = PartType.Parameter;
            Parameter = parameter;
        }
    }

    #endregion SMMark

    #region SMEnum and derived classes

    /// <summary>
    /// The XmlInclude attributes let a member typed as SMEnum be written and read back as any of
    /// the three listed subclasses.
    /// </summary>
    [Serializable()]
    [XmlInclude(typeof(SMEnumStructuralMaterialType))]
    [XmlInclude(typeof(SMEnumStructuralUsage))]
    [XmlInclude(typeof(SMEnumWallFunction))]
    public abstract class SMEnum
    {
        public SMEnum Clone()
        {
            // A shallow copy: the clone shares the original's Marks and Names dictionaries, so a
            // change made through one shows in the other.
            return (SMEnum)this.MemberwiseClone();
        }

        public abstract RalnoDor.Utilities.SerializationUtils.SerializableDictionary<int, string> Marks { get; set; }
        public abstract RalnoDor.Utilities.SerializationUtils.SerializableDictionary<int, string> Names { get; }
    }

    #endregion SMEnum and derived classes
}
