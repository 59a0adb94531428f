/*
 * Accepts only model curves in the lines category for which the given SMConfig has no picked
 * sort-curves data item yet. Every other element is rejected, including null elements, non-curves
 * and elements without a category.
 */
using Autodesk.Revit.DB;
using ElementCategoryFilter = RalnoDor.ElementUtils.SelectionFilter.ElementCategoryFilter;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config
{
    public class SMModelCurvesFilter : ElementCategoryFilter
    {

        private SMConfig _smConfig;
        /// <summary>
        /// The base filter receives OST_Lines as its only allowed category.
        /// </summary>
        public SMModelCurvesFilter(SMConfig sMConfig) : base(new List<BuiltInCategory>()
        {
                    BuiltInCategory.OST_Lines
                }
                .ToArray())
        {
            _smConfig = sMConfig;
        }

        public override bool AllowElement(Element element)
        {
            if (element != null)
            {
                if (!(element is ModelCurve))
                {
                    return false;
                }
                if (element is ElementType)
                {
                    return false;
                }
                else if (element.Category != null)
                {

                    foreach (var bic in AllowedCategories)
                    {
                        // The element's category is matched by comparing its integer id with each
                        // allowed BuiltInCategory value.
                        if ((int)bic == element.Category.Id.IntegerValue)
                        {

                            if (!CheckIfElementIsInstance)
                            {

                                try
                                {
                                    if (_smConfig != null)
                                    {
                                        // A non-null item means the config already holds this
                                        // curve, so it is rejected. A null config, or any
                                        // exception from the lookup, lets the curve through.
                                        var t = _smConfig.GetPickSortCurvesDataItem(element);

                                        if (t != null)
                                        {
                                            return false;
                                        }
                                    }


                                }
                                catch
                                {

                                }
                                return true;
                            }
                            else
                            {
                                // When the base filter is set to check instances, only a
                                // FamilyInstance passes, and the config lookup is skipped.
                                if (CheckIfElementIsInstance && element is FamilyInstance)
                                    return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
