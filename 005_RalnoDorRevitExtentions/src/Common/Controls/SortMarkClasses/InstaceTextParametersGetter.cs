/*
 * Lets the user pick a parameter of a Revit category from a grid dialog, and creates a new shared
 * parameter when the user picks the special create-new row. The scanning methods walk the elements
 * of one or more categories and keep the first parameter seen under each definition name that
 * passes their filters, such as writability, data type, storage type, visibility or shared-only.
 * They return dictionaries keyed by that name, which the PrepareDataTable variants turn into a
 * table whose "Parameter Name" column the dialog shows and the pickers read back. When the
 * create-new row is chosen, a second dialog asks for a name and one of three parameter groups.
 * CreateNewSharedParamter then builds a category set and hands a one-entry definition dictionary
 * to SharedParameters.CreateSharedParametersNew, using either a fixed file name or the
 * application's current shared parameter file, depending on a configuration flag.
 */
using Ac.Mui;
using Ac.ProgressBar;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalnoDor.ElementExtentions;
using RalnoDor.ElementUtils;
using RalnoDor.Revit.Extentions.Common.Forms;
using RalnoDor.Revit.Extentions.Utilities;
using RalnoDor.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using static RalnoDor.ElementUtils.IdentityUtils;
using static RalnoDor.ElementUtils.ParameterUtilsAc;
using AppDomainUtils = RalnoDor.Utilities.AppDomainUtils;
using Localization = Ac.Mui.Localization;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses
{
    /// <summary>
    /// Every member is static, so nothing is kept between calls except the public file-name field,
    /// which both CreateNewSharedParamter overloads read.
    /// </summary>
    public class InstaceTextParametersGetter
    {
        /// <summary>
        /// Shared parameter file name passed to CreateSharedParametersNew when the configuration
        /// flag is off, or when it is on but the application has no current shared parameter file;
        /// it is public and static, so an assignment anywhere changes the target file for every
        /// later creation.
        /// </summary>
        public static string tools4RevitSharedFile = "T4R_SharedParameters.txt";
        /// <summary>
        /// Picker limited to writable Text parameters, with an optional message line, caption and
        /// size; it returns the chosen name, the name of a newly created shared parameter, or an
        /// empty string on cancel or failure.
        /// </summary>
        public static string GetTextParameter(Document doc, Category category, string sharedParameterGroup = "SortMark", string formCaption = null, int formWidth = 0, int formHeight = 0, string msg = "")
        {
         // The shared-parameter group is set to the configured component name whatever the caller
         // passed, unlike the other pickers, which only fill it in when it is blank.
         sharedParameterGroup = AppDomainUtils.ConfigAppDomain.GetComponentName();

            // The flags ask for all writable Text parameters, built-ins included, without the
            // extra search of the shared parameter file, so only parameters already present on the
            // category's elements are listed.
            Dictionary<string, ParameterInfo> allParameters = GetAllVisibleInstanceParameters(doc, category, SpecTypeId.String.Text, false, false, false);

            // The table gets the localized create-new row, and its default view is sorted on
            // "Parameter Name", so that row is listed alphabetically among the real names.
            DataTable dtParameters = PrepareDataTable(allParameters, true);

            string formMessage = Localization.GetString("SelectParameterForm");
            string columnHeader = Localization.GetString("globalCaptionParameter");
            // The header label comes from the Text spec, which matches the type filter used in the
            // scan above.
            FormShowData formShowData = new FormShowData(dtParameters.DefaultView, formMessage, DataGridViewSelectionMode.FullRowSelect, new[] { true, false, false }, new[] { 300 }, new[] { Localization.GetString("globalCaptionParameterName") + " [" + LabelUtils.GetLabelForSpec(SpecTypeId.String.Text) + "] ", columnHeader });

            // Double-clicking a cell closes the dialog with OK, so the double-clicked row is taken
            // just as if the user had confirmed it.
            formShowData.ShowDataCellDoubleClick += new DataGridViewCellEventHandler(FormShowData_CellDoubleClick);
            // With multi-select off, the SelectedRows loop below sees at most one row, and the
            // first row that yields a value decides the result.
            formShowData.dataGrid.MultiSelect = false;

            // A non-blank message is shown in the form's message label; with no message the label
            // is hidden, so no empty space is left for it.
            if (!string.IsNullOrWhiteSpace(msg))
            {
                formShowData._msg.Text = msg;
                formShowData.SetStatisticsEvent += new EventHandler(Form_SetStatisticsEvent);
                formShowData.ShowSelectionExplanation = false;
            }
            else { formShowData._msg.Visible = false; }

            if (!string.IsNullOrEmpty(formCaption))
            {
                formShowData.Text = formCaption;
            }
            if (formWidth > 0)
            {
                formShowData.Width = formWidth;
            }
            if (formHeight > 0)
            {
                formShowData.Height = formHeight;
            }
            // Only OK leads to a result; any other dialog result returns an empty string straight
            // away.
            if (formShowData.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Each row body is wrapped in a try, so a row whose cells cannot be read is
                // skipped silently, and the method falls through to the final empty return.
                foreach (DataGridViewRow row in formShowData.dataGrid.SelectedRows)
                {
                    try
                    {
                        // result parameter name:
                        string resParam = row.Cells["Parameter Name"].Value.ToString();
                        // The ByConfiguration column of this table is a string column that
                        // PrepareDataTable never fills, so bound cells hold DBNull; DBNull is not
                        // null, but its ToString() is "", so the whitespace test keeps the plain
                        // parameter name unless a real text value is present. If the resulting
                        // name equals the localized create-new caption, the creation dialog runs
                        // instead.
                        if (row.Cells["ByConfiguration"].Value != null && !string.IsNullOrWhiteSpace(row.Cells["ByConfiguration"].Value.ToString()))
                        {
                            // result parameter by config
                            resParam = row.Cells["ByConfiguration"].Value.ToString();
                        }
                        // special choose:
                        if (resParam == Localization.GetString("globalCaptionCreateNewSharedParameterItem"))
                        {
                            // create new shared parameter
                            return CreateSharedParameter(doc, category, SpecTypeId.String.Text, sharedParameterGroup);
                        }
                        else
                        {
                            // return parameter
                            return resParam;
                        }
                    }
                    catch { }
                }
            }
            else
            {
                // Cancel or close without OK: callers tell this apart from a valid pick by the
                // empty string.
                return string.Empty;
            }

            // Reached when OK was returned but no row was selected, or when every selected row
            // threw while being read.
            return string.Empty;
        }
        /// <summary>
        /// Asks for a new shared parameter name and group, creates it bound to the given category
        /// with the given data type, and returns the name; it returns "" if the dialog is cancelled
        /// or the name is empty.
        /// </summary>
        public static string CreateSharedParameter(
            Document doc,
            Category cat,
            ForgeTypeId paramType,
            string sharedParameterGroup = "SortMark")
        {
            // get possbile parameter groups
            List<ForgeTypeId> archParamGroupIds = GetArchitecturalParametersGroup();
            // The group table pairs each ForgeTypeId with its display label, so the combo box can
            // show labels while handing back ids.
            DataTable groupIds = GetParameterGroupNames(archParamGroupIds);

            // The typeof(string) argument tells the value form to expect a text answer, which
            // becomes the new parameter's name.
            FormGetValueComboBox frm = new FormGetValueComboBox(Localization.GetString("globalCaptionCreateSharedParameter"), typeof(string));

            // The view is sorted by display label before binding, so the combo box lists the
            // groups alphabetically whatever order GetArchitecturalParametersGroup returns.
            groupIds.DefaultView.Sort = "groupName";
            frm.comboBoxValues.DataSource = groupIds.DefaultView;
            frm.comboBoxValues.DisplayMember = "groupName";
            // ValueMember points at the ForgeTypeId column, so SelectedValue is a group id and not
            // its label; this is what allows the later cast to ForgeTypeId.
            frm.comboBoxValues.ValueMember = "group";
            // Identity Data is preselected; it is one of the three groups in the table, so the
            // preselection always finds a matching row.
            frm.comboBoxValues.SelectedValue = GroupTypeId.IdentityData;
            frm.Width = 250;
            frm.labelValue.Text = Localization.GetString("globalCaptionSharedParameterName") + ":";
            frm.ForceTextNotNull = true;
            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // ReturnValue is the text typed by the user, used both as the shared parameter's
                // name and as this method's return value.
                string newParam = frm.ReturnValue;
                if (!string.IsNullOrEmpty(newParam))
                {
                    // Creation happens before the return, so by the time the caller gets the name,
                    // the shared parameter has already been defined and handed over for binding to
                    // the category.
                    CreateNewSharedParamter(doc, newParam, (ForgeTypeId)frm.comboBoxValues.SelectedValue, sharedParameterGroup, paramType, cat);
                    return newParam;
                }
                // OK with an empty name creates nothing and returns "", the same as a cancel.
                return "";
            }
            return "";
        }
        private static void Form_SetStatisticsEvent(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Picker over all writable visible parameters of any data type on the category's elements;
        /// parameterType only labels the header and sets the type of a newly created shared
        /// parameter, and defaults to Text.
        /// </summary>
        public static string GetAllVisibleNotReadOnlyParameters(Document doc, Category category, string sharedParameterGroup = "", ForgeTypeId parameterType = null, string caption = "")
        {
            if (parameterType == null) { parameterType = SpecTypeId.String.Text; }
            // A blank group name falls back to the configured component name, so the created
            // parameter always lands in a named group.
            if (string.IsNullOrWhiteSpace(sharedParameterGroup))
            {
                sharedParameterGroup = AppDomainUtils.ConfigAppDomain.GetComponentName();
            }

            // The untyped scan is used here, so Text, number, yes/no and other types are all
            // listed, as long as they are writable and visible.
            Dictionary<string, ParameterInfo> allParameters = GetAllVisibleInstanceParameters(doc, category);

            // addCreateShared defaults to true, so the create-new row is always offered in this
            // picker.
            DataTable dtParameters = PrepareDataTable(allParameters);

            string formCaption = string.Empty;
            // A blank caption falls back to the localized generic select-parameter title.
            if (string.IsNullOrWhiteSpace(caption))
            {
                formCaption = Localization.GetString("SelectParameterForm");
            }
            else { formCaption = caption; }
            string columnHeader = Localization.GetString("globalCaptionParameter");
            FormShowData formShowData = new FormShowData(dtParameters.DefaultView, formCaption, DataGridViewSelectionMode.FullRowSelect, new[] { true, false }, new[] { 300 }, new[] { Localization.GetString("globalCaptionParameterName") + " [" + parameterType.ToString() + "]", columnHeader });

            formShowData.ShowDataCellDoubleClick += new DataGridViewCellEventHandler(FormShowData_CellDoubleClick);
            formShowData.dataGrid.MultiSelect = false;

            // The selection handling matches GetParameter, except that ForceTextNotNull is not set
            // on the name form, so an empty name is caught only by the IsNullOrEmpty test below.
            if (formShowData.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                foreach (DataGridViewRow row in formShowData.dataGrid.SelectedRows)
                {
                    try
                    {
                        // result parameter name:
                        string resParam = row.Cells["Parameter Name"].Value.ToString();
                        // special choose:
                        if (resParam == Localization.GetString("globalCaptionCreateNewSharedParameterItem"))
                        {
                            // get possbile parameter groups
                            List<ForgeTypeId> archParamGroupIds = GetArchitecturalParametersGroup();
                            // Same three-group table as in CreateSharedParameter: Data, General
                            // and Identity Data, sorted by label, with Identity Data preselected.
                            DataTable groupIds = GetParameterGroupNames(archParamGroupIds);

                            FormGetValueComboBox frm = new FormGetValueComboBox(Localization.GetString("globalCaptionCreateSharedParameter"), typeof(string));

                            groupIds.DefaultView.Sort = "groupName";
                            frm.comboBoxValues.DataSource = groupIds.DefaultView;
                            frm.comboBoxValues.DisplayMember = "groupName";
                            frm.comboBoxValues.ValueMember = "group";
                            frm.comboBoxValues.SelectedValue = GroupTypeId.IdentityData;
                            frm.Width = 250;
                            frm.labelValue.Text = Localization.GetString("globalCaptionSharedParameterName") + ":";
                            // The new-parameter dialog runs while the selection dialog's row is
                            // still being read; cancelling it returns "" rather than going back to
                            // the list.
                            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                resParam = frm.ReturnValue;
                                if (!string.IsNullOrEmpty(resParam))
                                {
                                    // The parameter is created with the caller's parameterType, or
                                    // Text when none was given, and bound only to the single
                                    // category passed in.
                                    CreateNewSharedParamter(doc, resParam, (ForgeTypeId)frm.comboBoxValues.SelectedValue, sharedParameterGroup, parameterType, category);
                                    return resParam;
                                }
                                // The user confirmed an empty name, so nothing is created and the
                                // caller gets "".
                                return "";
                            }
                            return "";
                        }
                        else
                        {
                            // Ordinary rows return the name as shown in the grid, which
                            // PrepareDataTable took from ParameterInfo.Name.
                            return resParam;
                        }
                    }
                    catch { }
                }
            }
            else
            {
                // Any dialog result other than OK is treated as a cancel.
                return string.Empty;
            }

            return string.Empty;
        }
        /// <summary>
        /// Runs GetParameter and then maps the chosen name back to its ParameterInfo, so the caller
        /// gets the full parameter description rather than just a name.
        /// </summary>
        public static ParameterInfo GetParameterInfo(Document doc, Category category, string sharedParameterGroup = "", ForgeTypeId parameterType = null, string caption = "", int formWidth = 0, int formHeight = 0, bool topMost = false, bool includeSearchForShared = false)
        {
            if (parameterType == null) { parameterType = SpecTypeId.String.Text; }
            ParameterInfo result = null;
         // All options, including topMost and the shared-file search, are passed on, so the dialog
         // and the lookup below see the same filtered set.
         string selParam = GetParameter(doc, category, sharedParameterGroup, parameterType, caption, formWidth, formHeight, topMost, includeSearchForShared);

         // A cancel or failed pick gives an empty name, which leaves the result null without a
         // second scan.
         if (!string.IsNullOrWhiteSpace(selParam))
         {
            // The category is scanned a second time with the same type and search flags
            // GetParameter used, because GetParameter returns only a name string.
            var resultAll = GetAllVisibleInstanceParameters(doc, category, parameterType, false, false, includeSearchForShared);

            // Only names that are keys of the fresh scan resolve; any other name, including one
            // created from the create-new row that does not show up in the rescan, yields null.
            if (resultAll.ContainsKey(selParam))
            {
               result = resultAll[selParam];
            }

         }
         return result;
      }
        /// <summary>
        /// Main single-category picker: parameterType filters the list, and includeSearchForShared
        /// adds matching entries from the shared parameter file; topMost, width and height only
        /// style the dialog.
        /// </summary>
        public static string GetParameter(Document doc, Category category, string sharedParameterGroup = "", ForgeTypeId parameterType = null, string caption = "", int formWidth = 0, int formHeight = 0, bool topMost = false, bool includeSearchForShared = false)
        {
            if (parameterType == null) { parameterType = SpecTypeId.String.Text; }
         if (string.IsNullOrWhiteSpace(sharedParameterGroup))
         {
            sharedParameterGroup = AppDomainUtils.ConfigAppDomain.GetComponentName();
         }

            // Read-only parameters and those of other data types are dropped here, so the list
            // holds only writable parameters of exactly parameterType.
            Dictionary<string, ParameterInfo> allParameters = GetAllVisibleInstanceParameters(doc, category, parameterType, false, false, includeSearchForShared);

            // Create-new is included by default, and the view is sorted alphabetically with that
            // row among the names.
            DataTable dtParameters = PrepareDataTable(allParameters);

            string formCaption;

            if (string.IsNullOrWhiteSpace(caption))
            {
                formCaption = Localization.GetString("SelectParameterForm");
            }
            else { formCaption = caption; }

            string columnHeader = Localization.GetString("globalCaptionParameter");
            // The header text joins the localized caption with parameterType.ToString(), so it
            // shows the raw type id rather than a spec label.
            FormShowData formShowData = new FormShowData(dtParameters.DefaultView, formCaption, DataGridViewSelectionMode.FullRowSelect, new[] { true, false }, new[] { 300 }, new[] { Localization.GetString("globalCaptionParameterName") + " [" + parameterType.ToString() + "]", columnHeader });

            formShowData.ShowDataCellDoubleClick += new DataGridViewCellEventHandler(FormShowData_CellDoubleClick);
            formShowData.dataGrid.MultiSelect = false;

            // Width and height are changed only for positive values; zero or negative keeps the
            // form's own size.
            if (formWidth > 0)
            {
                formShowData.Width = formWidth;
            }
            if (formHeight > 0)
            {
                formShowData.Height = formHeight;
            }

            // MultiSelect was switched off just above, so the message label is hidden here.
            if (!formShowData.dataGrid.MultiSelect)
            {
                formShowData._msg.Visible = false;
            }

            // TopMost keeps the dialog above other windows of the desktop, not only above the host
            // application.
            if (topMost)
            {
                formShowData.TopMost = true;
            }
            // Only OK goes on to read the selection; every other result returns an empty string.
            if (formShowData.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // One selected row at most; the first one that can be read returns, and a throwing
                // row is skipped by the empty catch.
                foreach (DataGridViewRow row in formShowData.dataGrid.SelectedRows)
                {
                    try
                    {
                        // result parameter name:
                        string resParam = row.Cells["Parameter Name"].Value.ToString();
                        // special choose:
                        if (resParam == Localization.GetString("globalCaptionCreateNewSharedParameterItem"))
                        {
                            // get possbile parameter groups
                            List<ForgeTypeId> archParamGroupIds = GetArchitecturalParametersGroup();
                            // Group choices are limited to the three groups from
                            // GetArchitecturalParametersGroup; a parameter in another group cannot
                            // be created from this dialog.
                            DataTable groupIds = GetParameterGroupNames(archParamGroupIds);

                            FormGetValueComboBox frm = new FormGetValueComboBox(Localization.GetString("globalCaptionCreateSharedParameter"), typeof(string));

                            groupIds.DefaultView.Sort = "groupName";
                            frm.comboBoxValues.DataSource = groupIds.DefaultView;
                            frm.comboBoxValues.DisplayMember = "groupName";
                            frm.comboBoxValues.ValueMember = "group";
                            // Preselecting Identity Data means that pressing OK without touching
                            // the combo box files the new parameter under that group.
                            frm.comboBoxValues.SelectedValue = GroupTypeId.IdentityData;
                            frm.Width = 250;
                            frm.labelValue.Text = Localization.GetString("globalCaptionSharedParameterName") + ":";
                            frm.ForceTextNotNull = true;
                            // Cancelling the name dialog returns "" at once; the selection dialog
                            // is not shown again.
                            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                resParam = frm.ReturnValue;
                                if (!string.IsNullOrEmpty(resParam))
                                {
                                    // Same creation path as the other pickers: the category set
                                    // holds only this category, and the file used depends on the
                                    // UseCurrentSharedFile configuration flag.
                                    CreateNewSharedParamter(doc, resParam, (ForgeTypeId)frm.comboBoxValues.SelectedValue, sharedParameterGroup, parameterType, category);
                                    return resParam;
                                }
                                // An empty name after OK creates nothing.
                                return "";
                            }
                            return "";
                        }
                        else
                        {
                            // The grid text is returned unchanged; GetParameterInfo relies on it
                            // matching a dictionary key from the same scan.
                            return resParam;
                        }
                    }
                    catch { }
                }
            }
            else
            {
                // Cancel path: an empty string, never null.
                return string.Empty;
            }

            // Reached on OK with no readable selected row.
            return string.Empty;
        }
        /// <summary>
        /// Multi-category picker: it lists writable visible parameters of any data type found on
        /// elements of any of the categories, and binds a newly created shared parameter to all of
        /// those categories that allow bound parameters.
        /// </summary>
        public static string GetParameter(Document doc, List<Category> categorys, string sharedParameterGroup = "", ForgeTypeId parameterType = null, string caption = "", int formWidth = 0, int formHeight = 0)
        {
            if (parameterType == null) { parameterType = SpecTypeId.String.Text; }
            if (string.IsNullOrWhiteSpace(sharedParameterGroup))
            {
                sharedParameterGroup = AppDomainUtils.ConfigAppDomain.GetComponentName();
            }

            // The list scan takes no data type, so parameterType affects only the header and the
            // type of a newly created parameter, not which rows appear.
            Dictionary<string, ParameterInfo> allParameters = GetAllVisibleInstanceParameters(doc, categorys);

            DataTable dtParameters = PrepareDataTable(allParameters);

            string formCaption;

            if (string.IsNullOrWhiteSpace(caption))
            {
                formCaption = Localization.GetString("SelectParameterForm");
            }
            else { formCaption = caption; }

            string columnHeader = Localization.GetString("globalCaptionParameter");
            FormShowData formShowData = new FormShowData(dtParameters.DefaultView, formCaption, DataGridViewSelectionMode.FullRowSelect, new[] { true, false }, new[] { 300 }, new[] { Localization.GetString("globalCaptionParameterName") + " [" + parameterType.ToString() + "]", columnHeader });

            formShowData.ShowDataCellDoubleClick += new DataGridViewCellEventHandler(FormShowData_CellDoubleClick);
            formShowData.dataGrid.MultiSelect = false;

            if (formWidth > 0)
            {
                formShowData.Width = formWidth;
            }
            if (formHeight > 0)
            {
                formShowData.Height = formHeight;
            }

            // With MultiSelect off, the message label is hidden.
            if (!formShowData.dataGrid.MultiSelect)
            {
                formShowData._msg.Visible = false;
            }

            // Selection handling is the same as in the single-category GetParameter; only the
            // category argument passed to creation differs.
            if (formShowData.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                foreach (DataGridViewRow row in formShowData.dataGrid.SelectedRows)
                {
                    try
                    {
                        // result parameter name:
                        string resParam = row.Cells["Parameter Name"].Value.ToString();
                        // special choose:
                        if (resParam == Localization.GetString("globalCaptionCreateNewSharedParameterItem"))
                        {
                            // get possbile parameter groups
                            List<ForgeTypeId> archParamGroupIds = GetArchitecturalParametersGroup();
                            // Same three groups, sorted by label, with Identity Data preselected.
                            DataTable groupIds = GetParameterGroupNames(archParamGroupIds);

                            FormGetValueComboBox frm = new FormGetValueComboBox(Localization.GetString("globalCaptionCreateSharedParameter"), typeof(string));

                            groupIds.DefaultView.Sort = "groupName";
                            frm.comboBoxValues.DataSource = groupIds.DefaultView;
                            frm.comboBoxValues.DisplayMember = "groupName";
                            frm.comboBoxValues.ValueMember = "group";
                            frm.comboBoxValues.SelectedValue = GroupTypeId.IdentityData;
                            frm.Width = 250;
                            frm.labelValue.Text = Localization.GetString("globalCaptionSharedParameterName") + ":";
                            frm.ForceTextNotNull = true;
                            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                resParam = frm.ReturnValue;
                                if (!string.IsNullOrEmpty(resParam))
                                {
                                    // The list overload of CreateNewSharedParamter skips null
                                    // categories and those that do not allow bound parameters, so
                                    // the binding covers only the usable ones.
                                    CreateNewSharedParamter(doc, resParam, (ForgeTypeId)frm.comboBoxValues.SelectedValue, sharedParameterGroup, parameterType, categorys);
                                    return resParam;
                                }
                                return "";
                            }
                            return "";
                        }
                        else
                        {
                            // An existing parameter's name is returned; it may belong to only some
                            // of the listed categories.
                            return resParam;
                        }
                    }
                    catch { }
                }
            }
            else
            {
                return string.Empty;
            }

            return string.Empty;
        }
        /// <summary>
        /// Picker limited to shared parameters of one data type on the category's elements; a
        /// non-blank columnHeader replaces the generated name header.
        /// </summary>
        public static string GetParameterOnlyShared(Document doc, Category category, string sharedParameterGroup = "", ForgeTypeId parameterType = null, string caption = "", bool onlyShared = false, string columnHeader = "")
        {
            if (parameterType == null) { parameterType = SpecTypeId.String.Text; }
            if (string.IsNullOrWhiteSpace(sharedParameterGroup))
            {
                sharedParameterGroup = AppDomainUtils.ConfigAppDomain.GetComponentName();
            }


            // The scan is always asked for shared parameters only, with built-ins not excluded by
            // id and no shared-file search, so only shared parameters already on the category's
            // elements appear.
            Dictionary<string, ParameterInfo> allParameters = GetAllVisibleInstanceParameters(doc, category, parameterType, true, false);

            DataTable dtParameters = PrepareDataTable(allParameters);

            string formCaption;

            if (string.IsNullOrWhiteSpace(caption))
            {
                formCaption = Localization.GetString("SelectParameterForm");
            }
            else { formCaption = caption; }

            string columnHeaderResult;
            string columnHeaderDefault = Localization.GetString("globalCaptionParameter");
            // Without a custom header, the name column header is built the same way as in
            // GetParameter, from the localized caption plus the type id.
            if (string.IsNullOrWhiteSpace(columnHeader))
            {
                columnHeaderResult = Localization.GetString("globalCaptionParameterName") + " [" + parameterType.ToString() + "]";
            }
            else { columnHeaderResult = columnHeader; }

            // The second header always stays the localized generic parameter caption.
            FormShowData formShowData = new FormShowData(dtParameters.DefaultView, formCaption, DataGridViewSelectionMode.FullRowSelect, new[] { true, false }, new[] { 300 }, new[] { columnHeaderResult, columnHeaderDefault });

            formShowData.ShowDataCellDoubleClick += new DataGridViewCellEventHandler(FormShowData_CellDoubleClick);
            formShowData.dataGrid.MultiSelect = false;

            if (formShowData.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                foreach (DataGridViewRow row in formShowData.dataGrid.SelectedRows)
                {
                    try
                    {
                        // result parameter name:
                        string resParam = row.Cells["Parameter Name"].Value.ToString();
                        // special choose:
                        if (resParam == Localization.GetString("globalCaptionCreateNewSharedParameterItem"))
                        {
                            // get possbile parameter groups
                            List<ForgeTypeId> archParamGroupIds = GetArchitecturalParametersGroup();
                            DataTable groupIds = GetParameterGroupNames(archParamGroupIds);

                            FormGetValueComboBox frm = new FormGetValueComboBox(Localization.GetString("globalCaptionCreateSharedParameter"), typeof(string));

                            groupIds.DefaultView.Sort = "groupName";
                            frm.comboBoxValues.DataSource = groupIds.DefaultView;
                            frm.comboBoxValues.DisplayMember = "groupName";
                            frm.comboBoxValues.ValueMember = "group";
                            frm.comboBoxValues.SelectedValue = GroupTypeId.IdentityData;
                            // This name dialog is 300 wide, against 250 in the other pickers, and
                            // ForceTextNotNull is not set, so an empty name returns "" below.
                            frm.Width = 300;
                            frm.labelValue.Text = Localization.GetString("globalCaptionSharedParameterName") + ":";
                            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                resParam = frm.ReturnValue;
                                if (!string.IsNullOrEmpty(resParam))
                                {
                                    // The new parameter is shared by construction, so once created
                                    // it fits this picker's shared-only filter.
                                    CreateNewSharedParamter(doc, resParam, (ForgeTypeId)frm.comboBoxValues.SelectedValue, sharedParameterGroup, parameterType, category);
                                    return resParam;
                                }
                                return "";
                            }
                            return "";
                        }
                        else
                        {
                            return resParam;
                        }
                    }
                    catch { }
                }
            }
            else
            {
                return string.Empty;
            }

            return string.Empty;
        }
        /// <summary>
        /// Handler hooked to every picker dialog's cell double-click; sender is expected to be the
        /// grid, whose parent form is closed with OK.
        /// </summary>
        public static void FormShowData_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dgv = sender as DataGridView;
            // Setting DialogResult to OK before closing makes ShowDialog return OK, so the caller
            // reads the current row as the selection.
            dgv.FindForm().DialogResult = System.Windows.Forms.DialogResult.OK;
            dgv.FindForm().Close();

        }
        /// <summary>
        /// Defines one shared parameter and binds it to a single category, or to every bindable
        /// built-in category when defaultCategory is null; the target file is chosen by
        /// IfToUseCurrentSharedFile.
        /// </summary>
        private static void CreateNewSharedParamter(Document doc, string parameterName, ForgeTypeId parameterGroup, string sharedParameterGroup = "SortMark", ForgeTypeId parameterType = null, Category defaultCategory = null)
        {
            if (parameterType == null) { parameterType = SpecTypeId.String.Text; }
            Autodesk.Revit.DB.Categories allCategories = doc.Settings.Categories;
            CategorySet categorySet = new CategorySet();
            // A null category means "bind everywhere": each BuiltInCategory value that maps to a
            // document category allowing bound parameters is added.
            if (defaultCategory == null)
            {
                // The full enum list also holds values with no category in this document; get_Item
                // returning null or throwing for such a value just skips it.
                Array bics = Enum.GetValues(typeof(BuiltInCategory));
                foreach (BuiltInCategory bic in bics)
                {
                    try
                    {
                        var cTem = allCategories.get_Item(bic);
                        if (cTem != null)
                        {
                            if (cTem.AllowsBoundParameters)
                            {
                                categorySet.Insert(cTem);
                            }
                        }
                    }
                    catch
                    { }
                }
            }
            else
            {
                // The given category is inserted without checking AllowsBoundParameters, unlike
                // the list overload.
                categorySet.Insert(defaultCategory);
            }
            // The dictionary is keyed by parameter name and holds exactly one entry, the
            // definition for parameterName with its type, category set and group.
            Dictionary<string, SharedParameters.Definition> spDefs = new Dictionary<string, SharedParameters.Definition>();
            spDefs[parameterName] = new SharedParameters.Definition(parameterName, parameterType, categorySet, parameterGroup, true);
            // The configuration flag is off by default, so the fixed file name in
            // tools4RevitSharedFile is used unless the flag is set to a true value.
            if (!IfToUseCurrentSharedFile())
            {
               SharedParameters.CreateSharedParametersNew(doc, tools4RevitSharedFile, sharedParameterGroup, spDefs);
            }
            else
            {
                // With the flag on, the application's current shared parameter file is used when
                // one is set, and a blank setting falls back to the fixed file name.
                string spfile = doc.Application.SharedParametersFilename;
                if (string.IsNullOrWhiteSpace(spfile))
                {
                  SharedParameters.CreateSharedParametersNew(doc, tools4RevitSharedFile, sharedParameterGroup, spDefs);
                }
                else
                {
                    // The three extra arguments are passed only when writing to the user's current
                    // shared parameter file.
                    SharedParameters.CreateSharedParametersNew(doc, spfile, sharedParameterGroup, spDefs, false, false, true);
                }
            }
        }
        /// <summary>
        /// Reads the UseCurrentSharedFile setting, defaulting to "false" when the key is absent,
        /// and never throws.
        /// </summary>
        private static bool IfToUseCurrentSharedFile()
        {
            try
            {
                // bool.Parse ignores case and surrounding whitespace, so "True" or " true " give
                // true, while "yes" or "1" throw.
                return bool.Parse(AppDomainUtils.ConfigAppDomain.GetValue("RalnoDor.Revit.Extentions.UseCurrentSharedFile", "false"));
            }
            catch { }

            // Reached after any parse or configuration exception, so an unreadable or malformed
            // setting means the fixed file is used.
            return false;
        }
        /// <summary>
        /// List version of the creation routine: it binds to the listed categories that allow bound
        /// parameters, or to every bindable built-in category when the list is null.
        /// </summary>
        private static void CreateNewSharedParamter(Document doc, string parameterName, ForgeTypeId parameterGroup, string sharedParameterGroup = "SortMark", ForgeTypeId parameterType = null, List<Category> defaultCategorys = null)
        {
            if (parameterType == null) { parameterType = SpecTypeId.String.Text; }
            Autodesk.Revit.DB.Categories allCategories = doc.Settings.Categories;
            CategorySet categorySet = new CategorySet();
            // Only a null list falls back to all categories; an empty list gives an empty category
            // set.
            if (defaultCategorys == null)
            {
                Array bics = Enum.GetValues(typeof(BuiltInCategory));
                foreach (BuiltInCategory bic in bics)
                {
                    try
                    {
                        var cTem = allCategories.get_Item(bic);
                        if (cTem != null)
                        {
                            if (cTem.AllowsBoundParameters)
                            {
                                categorySet.Insert(cTem);
                            }
                        }
                    }
                    catch
                    { }
                }
            }
            else
            {
                foreach (Category defaultCategory in defaultCategorys)
                {
                    // Null entries are skipped, so a list with only nulls also gives an empty
                    // category set.
                    if (defaultCategory != null)
                    {
                        // Categories that cannot take bound parameters are left out here, so for
                        // example a list of two bindable categories and one unbindable category
                        // binds to two.
                        if (defaultCategory.AllowsBoundParameters)
                        {
                            categorySet.Insert(defaultCategory);
                        }
                    }
                }
            }
            // As in the single-category overload, one definition keyed by its name, with file
            // selection by the same configuration flag.
            Dictionary<string, SharedParameters.Definition> spDefs = new Dictionary<string, SharedParameters.Definition>();
            spDefs[parameterName] = new SharedParameters.Definition(parameterName, parameterType, categorySet, parameterGroup, true);
            if (!IfToUseCurrentSharedFile())
            {
                 SharedParameters.CreateSharedParametersNew(doc, tools4RevitSharedFile, sharedParameterGroup, spDefs);
            }
            else
            {
                string spfile = doc.Application.SharedParametersFilename;
                if (string.IsNullOrWhiteSpace(spfile))
                {
                   SharedParameters.CreateSharedParametersNew(doc, tools4RevitSharedFile, sharedParameterGroup, spDefs);
                }
                else
                {
                    SharedParameters.CreateSharedParametersNew(doc, spfile, sharedParameterGroup, spDefs, false, false, true);
                }
            }
        }
        /// <summary>
        /// Turns a scan result into the grid's table: one row per dictionary entry, with only the
        /// first column filled, plus an optional create-new row.
        /// </summary>
        public static DataTable PrepareDataTable(Dictionary<string, ParameterInfo> allParameters, bool addCreateShared = true)
        {
            DataTable dtParameters = new DataTable();
            // "Parameter Name" is the column every picker reads back through row.Cells by this
            // exact string, so renaming it would break all of the selection loops.
            dtParameters.Columns.Add("Parameter Name", typeof(string));
            dtParameters.Columns.Add("NewParameterName", typeof(string));
            // ByConfiguration is a string column here, never filled by this method;
            // GetTextParameter still reads it, and its DBNull cells fall through to the parameter
            // name.
            dtParameters.Columns.Add("ByConfiguration", typeof(string));
            foreach (KeyValuePair<string, ParameterInfo> item in allParameters)
            {
                // Rows.Add with a single value fills only the first column; the other two cells
                // stay DBNull.
                dtParameters.Rows.Add(item.Value.Name);
            }
            if (addCreateShared)
            {
                // The create-new caption is an ordinary row, told apart later only by comparing
                // its text with the same localized string.
                dtParameters.Rows.Add(Localization.GetString("globalCaptionCreateNewSharedParameterItem"));
            }
            // Sorting the default view, not the table, is what orders the grid, since the form is
            // given DefaultView; DataTable comparisons are case-insensitive by default.
            dtParameters.DefaultView.Sort = "Parameter Name";
            return dtParameters;
        }
        /// <summary>
        /// Untyped scan of one category: it keeps every writable parameter under its first-seen
        /// name, filtered by visibility for internal and external definitions.
        /// </summary>
        public static Dictionary<string, ParameterInfo> GetAllVisibleInstanceParameters(Document doc, Category category)
        {
            Dictionary<string, ParameterInfo> parameters = new Dictionary<string, ParameterInfo>();
            // Every element of the category is visited with no de-duplication, so large categories
            // cost a full parameter walk per element.
            var dElements = CollectorUtils.GetElementsOfCategory(doc, category);
            foreach (var dElement in dElements)
            {
                if (dElement != null)
                {
                    var pSet = ParametersSet(dElement);
                    foreach (Parameter p in pSet)
                    {
                        try
                        {
                            // The name check comes first, so a read-only parameter whose name was
                            // already taken is skipped as well; a read-only one seen first does
                            // not block a writable one of the same name seen later on another
                            // element.
                            if (!parameters.ContainsKey(p.Definition.Name) && !p.IsReadOnly)
                            {
                                // Internal and external definitions are kept only when marked
                                // visible, which drops hidden system and shared parameters.
                                if (p.Definition is InternalDefinition)
                                {
                                    if (((InternalDefinition)p.Definition).Visible)
                                    {
                                        parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                    }
                                }
                                else if (p.Definition is ExternalDefinition)
                                {
                                    if (((ExternalDefinition)p.Definition).Visible)
                                    {
                                        parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                    }
                                }
                                else
                                {
                                    // A definition of neither kind is kept without a visibility
                                    // check.
                                    parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }

                }
            }
            return parameters;
        }
        /// <summary>
        /// Typed scan of one category: it keeps writable parameters of exactly parameterType,
        /// optionally only shared ones or only ones with non-negative ids, and can add matching
        /// entries from the shared parameter file.
        /// </summary>
        public static Dictionary<string, ParameterInfo> GetAllVisibleInstanceParameters(Document doc, Category category, ForgeTypeId parameterType, bool onlyShared = false, bool notEnumerated = false, bool includeSharedParametersSearch = false)
        {
            Dictionary<string, ParameterInfo> parameters = new Dictionary<string, ParameterInfo>();
            var dElements = CollectorUtils.GetElementsOfCategory(doc, category);
            // A null or empty collector result skips straight to the optional shared-file search,
            // so the dictionary can still be filled from there.
            if (dElements != null && dElements.Count > 0)
            {
                // Holds one key per element already scanned, built from the element id, assembly
                // instance id, group id and parameter count.
                HashSet<string> hashSection = new HashSet<string>();
                foreach (var dElement in dElements)
                {
                    if (dElement != null)
                    {
                        // Example: element 350123, not in an assembly (-1), group id 77 and 42
                        // parameters give the key "350123-17742". An element whose key was already
                        // seen is skipped. If building the key throws, the catch leaves the
                        // element to be scanned anyway.
                        try
                        {
                            // test for id
                            string checkString = dElement.Id.IntegerValue.ToString() + dElement.AssemblyInstanceId.IntegerValue.ToString() + GroupUtils.GetGroupID(dElement).IntegerValue.ToString();
                            try
                            {
                                // A failure to count parameters only shortens the key and does not
                                // skip the element.
                                checkString += ParametersSet(dElement).Size.ToString();
                            }
                            catch
                            {
                                // nothing to do
                            }
                            if (hashSection.Contains(checkString))
                            {
                                continue;
                            }
                            else
                            {
                                hashSection.Add(checkString);
                            }
                        }
                        catch
                        {

                        }

                        // The parameter set is fetched again for the scan, after the count used in
                        // the key.
                        var pSet = ParametersSet(dElement);
                        foreach (Parameter p in pSet)
                        {
                            try
                            {
                                // Built-in parameters carry negative ids, so notEnumerated keeps
                                // only project, shared or family parameters.
                                if (notEnumerated)
                                {
                                    if(p.Id.IntegerValue < 0)
                                    {continue;}
                                }
                                // First-seen name wins: a later element with a same-named
                                // parameter of a different kind never replaces it.
                                if (!parameters.ContainsKey(p.Definition.Name))
                                {
                                  // Both conditions must hold: writable, and a data type equal to
                                  // parameterType; for example a Length parameter is dropped when
                                  // Text was asked for.
                                  if (!p.IsReadOnly && p.Definition.GetDataType() == parameterType )
                                  {
                                      // Visible internal or external definitions pass, and
                                      // onlyShared further requires IsShared; the else branch
                                      // applies only the onlyShared test.
                                      if (p.Definition is InternalDefinition)
                                      {
                                          if (((InternalDefinition)p.Definition).Visible)
                                          {
                                              if (!onlyShared)
                                              {
                                                  parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                              }
                                              else
                                              {
                                                  if (p.IsShared)
                                                  {
                                                      parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                                  }
                                              }
                                          }
                                      }
                                      else if (p.Definition is ExternalDefinition)
                                      {
                                          if (((ExternalDefinition)p.Definition).Visible)
                                          {
                                              if (!onlyShared)
                                              {
                                                  parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                              }
                                              else
                                              {
                                                  if (p.IsShared)
                                                  {
                                                      parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                                  }
                                              }
                                          }
                                      }
                                      else
                                      {
                                          // A definition of neither internal nor external kind
                                          // skips the visibility check and is filtered only by
                                          // onlyShared.
                                          if (!onlyShared)
                                          {
                                              parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                          }
                                          else
                                          {
                                              if (p.IsShared)
                                              {
                                                  parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                              }
                                          }
                                      }
                                  }
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }

                    }
                }
            }

            // The shared-file entries are added after the element scan, so a name already found on
            // the elements keeps its element-derived ParameterInfo.
            if (includeSharedParametersSearch)
            {
                try
                {
                    // The search is keyed by the category's integer id; a null category or any
                    // failure here is swallowed, leaving the element results as they are.
                    var sharedParameters = ParameterInfo.GetSharedParametersAsParameterInfo(doc, category.Id.IntegerValue, parameterType, true);
                    if (sharedParameters != null)
                    {
                        foreach (var sharedParameter in sharedParameters)
                        {
                            if (sharedParameter != null)
                            {
                                // Null entries and names already present are skipped, so the
                                // shared file adds only parameters missing from the elements.
                                if (!parameters.ContainsKey(sharedParameter.Name))
                                {
                                    parameters.Add(sharedParameter.Name, sharedParameter);
                                }
                            }
                        }
                    }
                }
                catch { }
            }

            // The result is never null; an empty dictionary means nothing matched.
            return parameters;
        }
        /// <summary>
        /// Multi-category scan: it gathers elements of every listed category into one list and
        /// keeps writable visible parameters of any data type, first name wins.
        /// </summary>
        public static Dictionary<string, ParameterInfo> GetAllVisibleInstanceParameters(Document doc, List<Category> categorys, bool onlyShared = false, bool notEnumerated = false)
        {
            Dictionary<string, ParameterInfo> parameters = new Dictionary<string, ParameterInfo>();

            List<Element> elementsAll = new List<Element>();
         // Elements of a category listed twice are collected twice, which only repeats work, since
         // existing names are skipped.
         foreach (Category category in categorys)
         {
            elementsAll.AddRange(CollectorUtils.GetElementsOfCategory(doc, category));
         }

         // No per-element de-duplication key is used here, unlike the typed scan.
         foreach (var dElement in elementsAll)
            {
                if (dElement != null)
                {
                    var pSet = ParametersSet(dElement);
                    foreach (Parameter p in pSet)
                    {
                        try
                        {
                            if (notEnumerated)
                            {
                                if (p.Id.IntegerValue < 0) { continue; }
                            }
                            // Names are shared across categories, so a parameter seen first on a
                            // wall and later on a door is stored once, from the wall.
                            if (!parameters.ContainsKey(p.Definition.Name))
                            {
                                // Only writability is checked; the data type is not filtered.
                                if (!p.IsReadOnly)
                                {
                                    if (p.Definition is InternalDefinition)
                                    {
                                        if (((InternalDefinition)p.Definition).Visible)
                                        {
                                            if (!onlyShared)
                                            {
                                                parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                            }
                                            else
                                            {
                                                if (p.IsShared)
                                                {
                                                    parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                                }
                                            }
                                        }
                                    }
                                    else if (p.Definition is ExternalDefinition)
                                    {
                                        if (((ExternalDefinition)p.Definition).Visible)
                                        {
                                            if (!onlyShared)
                                            {
                                                parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                            }
                                            else
                                            {
                                                if (p.IsShared)
                                                {
                                                    parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (!onlyShared)
                                        {
                                            parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                        }
                                        else
                                        {
                                            if (p.IsShared)
                                            {
                                                parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                            }
                                        }

                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }

                }
            }
            return parameters;
        }
        /// <summary>
        /// Collects visible parameters, writable or read-only, whose storage matches storageType,
        /// with Integer and Double treated as interchangeable, and optionally those of each
        /// element's type; it returns name and Parameter pairs.
        /// </summary>
        public static List<KeyValuePair<string, object>> GetAllVisibleInstanceParametersCalculateValue(Document doc, Category category, StorageType storageType, bool includeSearchForTypeParameters = false)
        {
            // Values are the Parameter objects themselves, boxed as object;
            // ConvertToSimpleDictionaryOfParameterInfo turns them into ParameterInfo later.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            var dElements = CollectorUtils.GetElementsOfCategory(doc, category);
            foreach (var dElement in dElements)
            {
                if (dElement != null)
                {
                    var pSet = ParametersSet(dElement);
                    foreach (Parameter p in pSet)
                    {
                        try
                        {
                            if (!parameters.ContainsKey(p.Definition.Name))
                            {
                                // Example: asking for Integer accepts Integer or Double storage,
                                // asking for Double accepts both as well, while String or
                                // ElementId match only themselves.
                                if (p.StorageType == storageType || (storageType == StorageType.Integer && p.StorageType == StorageType.Double) || storageType == StorageType.Double && p.StorageType == StorageType.Integer)
                                {
                                    if (p.Definition is InternalDefinition)
                                    {
                                        if (((InternalDefinition)p.Definition).Visible)
                                        {
                                            // No IsReadOnly test here, so read-only values such as
                                            // computed quantities are also collected.
                                            parameters.Add(p.Definition.Name, p);
                                        }
                                    }
                                    else if (p.Definition is ExternalDefinition)
                                    {
                                        if (((ExternalDefinition)p.Definition).Visible)
                                        {
                                            parameters.Add(p.Definition.Name, p);
                                        }
                                    }
                                    else
                                    {
                                        parameters.Add(p.Definition.Name, p);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }

                    // Type parameters are scanned right after each element's own parameters, so a
                    // type parameter of element 1 can take a name before an instance parameter of
                    // element 2 with the same name.
                    if (includeSearchForTypeParameters)
                    {
                        try
                        {
                            // Elements without a type give null and are skipped; exceptions from
                            // the type lookup are swallowed.
                            var elementType = dElement.GetObjectTypeAsElement();
                            if (elementType != null)
                            {
                                // The Size check only avoids an empty loop.
                                if (ParametersSet(elementType).Size > 0)
                                {
                                    foreach (Parameter p in ParametersSet(elementType))
                                    {
                                        try
                                        {
                                            if (!parameters.ContainsKey(p.Definition.Name))
                                            {
                                                if (p.StorageType == storageType || (storageType == StorageType.Integer && p.StorageType == StorageType.Double) || storageType == StorageType.Double && p.StorageType == StorageType.Integer)
                                                {
                                                    if (p.Definition is InternalDefinition)
                                                    {
                                                        if (((InternalDefinition)p.Definition).Visible)
                                                        {
                                                            parameters.Add(p.Definition.Name, p);
                                                        }
                                                    }
                                                    else if (p.Definition is ExternalDefinition)
                                                    {
                                                        if (((ExternalDefinition)p.Definition).Visible)
                                                        {
                                                            parameters.Add(p.Definition.Name, p);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        parameters.Add(p.Definition.Name, p);
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {

                                        }
                                    }

                                }
                            }
                        }
                        catch { }
                    }
                }
            }

            // The dictionary is flattened to a list of pairs.
            return parameters.ToList();
        }
        /// <summary>
        /// Convenience overload: it collects the category's elements and hands them to the list
        /// version below.
        /// </summary>
        public static Dictionary<string, ParameterInfo> GetAllVisibleParametersInfoForCalculateValue(Document doc, Category category, StorageType storageType, bool includeSearchForTypeParameters = false)
        {
            var dElements = CollectorUtils.GetElementsOfCategory(doc, category);
            return GetAllVisibleParametersInfoForCalculateValue(dElements, storageType, includeSearchForTypeParameters);
        }
        /// <summary>
        /// Same filters as GetAllVisibleInstanceParametersCalculateValue, but it yields
        /// ParameterInfo objects, marking those read from element types with a false flag instead
        /// of true.
        /// </summary>
        public static Dictionary<string, ParameterInfo> GetAllVisibleParametersInfoForCalculateValue(List<Element> elementsOfInterest, StorageType storageType, bool includeSearchForTypeParameters)
        {
            Dictionary<string, ParameterInfo> parameters = new Dictionary<string, ParameterInfo>();
            // When IsNullOrEmptyIList reports the list as empty, the method returns an empty
            // dictionary, not null.
            if (!elementsOfInterest.IsNullOrEmptyIList())
            {
                foreach (var dElement in elementsOfInterest)
                {
                    if (dElement != null)
                    {
                        ParameterSet pSet = ParametersSet(dElement);
                        foreach (Parameter p in pSet)
                        {
                            try
                            {
                                // Parameters whose data type id is empty are skipped before any
                                // other test.
                                if (p.Definition.GetDataType().Empty()) { continue; }
                                if (!parameters.ContainsKey(p.Definition.Name))
                                {
                                    if (p.StorageType == storageType || (storageType == StorageType.Integer && p.StorageType == StorageType.Double) || storageType == StorageType.Double && p.StorageType == StorageType.Integer)
                                    {
                                        if (p.Definition is InternalDefinition)
                                        {
                                            if (((InternalDefinition)p.Definition).Visible)
                                            {
                                                // Instance parameters get ParameterInfo with true.
                                                parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                            }
                                        }
                                        else if (p.Definition is ExternalDefinition)
                                        {
                                            if (((ExternalDefinition)p.Definition).Visible)
                                            {
                                                parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                            }
                                        }
                                        else
                                        {
                                            parameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }

                        // Type parameters are added only under names not already taken by an
                        // instance parameter found earlier in the walk.
                        if (includeSearchForTypeParameters)
                        {
                            try
                            {
                                var elementType = dElement.GetObjectTypeAsElement();
                                if (elementType != null)
                                {
                                    if (ParametersSet(elementType).Size > 0)
                                    {
                                        foreach (Parameter p in ParametersSet(elementType))
                                        {
                                            try
                                            {
                                                if (!parameters.ContainsKey(p.Definition.Name))
                                                {
                                                    if (p.StorageType == storageType || (storageType == StorageType.Integer && p.StorageType == StorageType.Double) || storageType == StorageType.Double && p.StorageType == StorageType.Integer)
                                                    {
                                                        if (p.Definition is InternalDefinition)
                                                        {
                                                            if (((InternalDefinition)p.Definition).Visible)
                                                            {
                                                                // Type-level entries get ParameterInfo with false,
                                                                // which is the only difference from the instance
                                                                // branch above.
                                                                parameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                                                            }
                                                        }
                                                        else if (p.Definition is ExternalDefinition)
                                                        {
                                                            if (((ExternalDefinition)p.Definition).Visible)
                                                            {
                                                                parameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            parameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception)
                                            {

                                            }
                                        }

                                    }
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            // An empty dictionary comes back when no element was given or nothing matched.
            return parameters;
        }
        /// <summary>
        /// Builds the two-column table for the group combo box: the display label for each id, and
        /// the ForgeTypeId itself, used as the selected value.
        /// </summary>
        public static DataTable GetParameterGroupNames(List<ForgeTypeId> parameterGroups)
        {
            DataTable groupsNames = new DataTable();
            groupsNames.Columns.Add("groupName", typeof(string));
            groupsNames.Columns.Add("group", typeof(ForgeTypeId));
            foreach (var item in parameterGroups)
            {
                // Rows follow the list order; callers sort the default view by label afterwards.
                groupsNames.Rows.Add(LabelUtils.GetLabelForGroup(item), item);
            }
            return groupsNames;
        }
        // architectural
        public static List<ForgeTypeId> GetArchitecturalParametersGroup()
        {
            // These three groups are the only ones offered when creating a shared parameter; the
            // creation dialogs preselect Identity Data, so it must stay in this list.
            return new List<ForgeTypeId>() {
                GroupTypeId.Data,
                GroupTypeId.General,
                GroupTypeId.IdentityData
            };
        }
        /// <summary>
        /// Get all visible parameters of the element that belong to the given parameter group
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="element"></param>
        /// <param name="parameterGroup"></param>
        /// <returns></returns>
        public static List<ParameterInfo> GetAllTypeParameters(Document doc,
            Element element,
            ForgeTypeId parameterGroup)
        {
            // Despite the name, this reads the parameters of the element passed in, whether that
            // is an instance or a type.
            List<ParameterInfo> parameters = new List<ParameterInfo>();
            try
            {
                // A failure while getting the parameter set returns whatever was collected so far,
                // which is an empty list.
                foreach (Parameter p in ParametersSet(element))
                {
                    try
                    {
                        if (p != null)
                        {
                            if (p.Definition != null)
                            {
                                // Group membership is compared through GetParameterGroupForgeId;
                                // for example, with Identity Data given, a Dimensions parameter is
                                // skipped.
                                if (GetParameterGroupForgeId(p.Definition) == parameterGroup)
                                {
                                    // Only visible internal or external definitions are added, and
                                    // any other definition kind is dropped here, unlike in the
                                    // scanning methods; read-only parameters are kept.
                                    if (p.Definition is InternalDefinition)
                                    {
                                        if (((InternalDefinition)p.Definition).Visible)
                                        {
                                            parameters.Add(new ParameterInfo(p, true));
                                        }
                                    }
                                    else if (p.Definition is ExternalDefinition)
                                    {
                                        if (((ExternalDefinition)p.Definition).Visible)
                                        {
                                            parameters.Add(new ParameterInfo(p, true));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch { }
            return parameters;
        }

        /// <summary>
        /// Turns the name and object pairs of GetAllVisibleInstanceParametersCalculateValue into
        /// ParameterInfo entries, and returns null instead of an empty dictionary.
        /// </summary>
        internal static Dictionary<string, ParameterInfo> ConvertToSimpleDictionaryOfParameterInfo(List<KeyValuePair<string, object>> parameters)
        {
            Dictionary<string, ParameterInfo> result = new Dictionary<string, ParameterInfo>();
            // A null or empty list skips the loop and ends up as null through the count test
            // below.
            if (parameters != null && parameters.Count > 0)
            {
                foreach (var p in parameters)
                {
                    if (p.Value != null)
                    {
                        if (!result.ContainsKey(p.Key))
                        {
                            Parameter prTemp = p.Value as Parameter;
                            if (prTemp != null)
                            {
                                // Values that are not Parameter objects are skipped; the first
                                // pair per key wins.
                                result.Add(p.Key, new ParameterInfo(prTemp, true));
                            }
                        }
                    }
                }
            }
            // Callers must expect null for "nothing found", never an empty dictionary.
            if (result.Count == 0)
            {
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Sort-mark picker: like GetTextParameter, but filtered by the given data type, with an
        /// optional leading by-configuration row whose choice is reported through byConfigParam.
        /// </summary>
        public static string GetParameterForSortMark(Document doc, Category category, bool fromConfigExist, ForgeTypeId parameterType, ref bool byConfigParam, string sharedParameterGroup = "SortMark", string formCaption = null, int formWidth = 0, int formHeight = 0, string msg = "")
        {
            // It is reset first, so a cancel or an ordinary pick always leaves it false.
            byConfigParam = false;
            // The group is replaced by the configured component name whatever was passed in.
            sharedParameterGroup = AppDomainUtils.ConfigAppDomain.GetComponentName();

            // Writable parameters of parameterType only, built-ins included, without the
            // shared-file search.
            Dictionary<string, ParameterInfo> allParameters = GetAllVisibleInstanceParameters(doc, category, parameterType,false, false, false);

            // This table is ordered by insertion, not by a view sort: the names alphabetically,
            // with the create-new row inserted above them.
            DataTable dtParameters = PrepareDataTableForSortMark(allParameters, true);

            // The by-configuration row is inserted at index 0 after the create-new row was, so the
            // grid reads by-configuration, then create-new, then the sorted names.
            if (fromConfigExist)
            {
                DataRow dr = dtParameters.NewRow();
                dr["Parameter Name"] = Localization.GetString("globalCaptionParameterByConfiguration");
                dr["ByConfiguration"] = true;
                // Its ByConfiguration cell holds true, while every other row leaves it DBNull.
                dtParameters.Rows.InsertAt(dr, 0);
            }

            string formMessage = Localization.GetString("SelectParameterForm");
            string columnHeader = Localization.GetString("globalCaptionParameter");
            // The header uses the Text spec label whatever parameterType is.
            FormShowData formShowData = new FormShowData(dtParameters.DefaultView, formMessage, DataGridViewSelectionMode.FullRowSelect, new[] { true, false, false }, new[] { 300 }, new[] { Localization.GetString("globalCaptionParameterName") + " [" + LabelUtils.GetLabelForSpec(SpecTypeId.String.Text) + "] ", columnHeader });

            formShowData.ShowDataCellDoubleClick += new DataGridViewCellEventHandler(FormShowData_CellDoubleClick);
            formShowData.dataGrid.MultiSelect = false;

            if (!string.IsNullOrWhiteSpace(msg))
            {
                formShowData._msg.Text = msg;
                formShowData.SetStatisticsEvent += new EventHandler(Form_SetStatisticsEvent);
                formShowData.ShowSelectionExplanation = false;
            }
            else { formShowData._msg.Visible = false; }

            if (!string.IsNullOrEmpty(formCaption))
            {
                formShowData.Text = formCaption;
            }
            if (formWidth > 0)
            {
                formShowData.Width = formWidth;
            }
            if (formHeight > 0)
            {
                formShowData.Height = formHeight;
            }
            // Only OK reads a selection; anything else returns an empty string, with byConfigParam
            // still false.
            if (formShowData.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                foreach (DataGridViewRow row in formShowData.dataGrid.SelectedRows)
                {
                    try
                    {
                        // result parameter name:
                        string resParam = row.Cells["Parameter Name"].Value.ToString();
                        // DBNull cells give "" from ToString, so only the by-configuration row
                        // passes this test.
                        if(row.Cells["ByConfiguration"].Value!=null&& !string.IsNullOrWhiteSpace(row.Cells["ByConfiguration"].Value.ToString()))
                        {
                            // For the by-configuration row, byConfigParam becomes true and the
                            // localized caption of that row is returned as the name, so callers
                            // must check the flag rather than the string.
                            byConfigParam = Convert.ToBoolean(row.Cells["ByConfiguration"].Value);
                        }
                        // special choose:
                        if (resParam == Localization.GetString("globalCaptionCreateNewSharedParameterItem"))
                        {
                            // get possbile parameter groups
                            List<ForgeTypeId> archParamGroupIds = GetArchitecturalParametersGroup();
                            DataTable groupIds = GetParameterGroupNames(archParamGroupIds);

                            FormGetValueComboBox frm = new FormGetValueComboBox(Localization.GetString("globalCaptionCreateSharedParameter"), typeof(string));

                            groupIds.DefaultView.Sort = "groupName";
                            frm.comboBoxValues.DataSource = groupIds.DefaultView;
                            frm.comboBoxValues.DisplayMember = "groupName";
                            frm.comboBoxValues.ValueMember = "group";
                            frm.comboBoxValues.SelectedValue = GroupTypeId.IdentityData;
                            frm.Width = 250;
                            frm.labelValue.Text = Localization.GetString("globalCaptionSharedParameterName") + ":";
                            frm.ForceTextNotNull = true;
                            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                resParam = frm.ReturnValue;
                                if (!string.IsNullOrEmpty(resParam))
                                {
                                    // The new parameter gets the caller's parameterType and is
                                    // bound to this category only.
                                    CreateNewSharedParamter(doc, resParam, (ForgeTypeId)frm.comboBoxValues.SelectedValue, sharedParameterGroup, parameterType, category);
                                    return resParam;
                                }
                                return "";
                            }
                            return "";
                        }
                        else
                        {
                            // For the by-configuration row, this returns its caption text together
                            // with byConfigParam set to true.
                            return resParam;
                        }
                    }
                    catch { }
                }
            }
            else
            {
                return string.Empty;
            }

            return string.Empty;
        }
        /// <summary>
        /// Builds the sort-mark table with a typed bool ByConfiguration column, names ordered
        /// alphabetically by key, and the create-new row placed first.
        /// </summary>
        public static DataTable PrepareDataTableForSortMark(Dictionary<string, ParameterInfo> allParameters, bool addCreateShared = true)
        {
            DataTable dtParameters = new DataTable();
            dtParameters.Columns.Add("Parameter Name", typeof(string));
            dtParameters.Columns.Add("NewParameterName", typeof(string));
            // It is typed bool here so that GetParameterForSortMark can store true in it and
            // convert it back.
            dtParameters.Columns.Add("ByConfiguration", typeof(bool));

            // The dictionary is rebuilt in key order so that rows are added alphabetically; no
            // view sort is set, which keeps the rows inserted at index 0 on top.
            allParameters = allParameters?.OrderBy(x => x.Key).ToDictionary(x => x.Key, y => y.Value);//order alphabetical
            foreach (KeyValuePair<string, ParameterInfo> item in allParameters)
            {
                // Only the name column is filled; NewParameterName and ByConfiguration stay DBNull
                // for ordinary rows.
                dtParameters.Rows.Add(item.Value.Name);
            }
            if (addCreateShared)
            {
                DataRow dr = dtParameters.NewRow();
                dr["Parameter Name"] = Localization.GetString("globalCaptionCreateNewSharedParameterItem");
                // Inserting at index 0 puts create-new above all names, and a later insert at 0
                // can still push it to second place.
                dtParameters.Rows.InsertAt(dr, 0);
            }
            // The caller receives the table, not a view, and binds its DefaultView, whose order is
            // the insertion order.
            return dtParameters;
        }

    }
}
