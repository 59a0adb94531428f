/*
 * Limits interactive Revit picking to elements whose connection rotation can be handled. Accepted
 * elements are MEP curves other than duct linings, generic models with a recalculated location
 * curve, and elements with an angle-typed connection-rotated parameter. When the constructor flag
 * turns that parameter test off, structural connections recognised as hangers are accepted
 * instead. Revit calls AllowElement for each candidate element and AllowReference for sub-element
 * references.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RalnoDor.ElementUtils;
using RalnoDor.ElementUtils.HostUtils;
using RalnoDor.ElementUtils.HostUtils.WallUtils;
using RalnoDor.ElementUtils.CategoryUtils;
using RalnoDor.ElementUtils.HostUtils.FloorUtils;
using RalnoDor.ElementUtils.GeometryUtils;

namespace RalnoDor.Revit.Extentions.MEP.Common
{
    public class ConnectionRotatedFilter : ISelectionFilter
    {
        #region Variables



        protected BuiltInCategory[] _allowedCategories;
        protected bool _checkIfElementIsInstance;
        /// <summary>
        /// When true, the parameter test runs before the structural-connection branch, so that
        /// branch is reached only when this is false.
        /// </summary>
        bool _checkConnectionRotatedParameter = true;
        bool _checkIfIsSmatHanger = true;

        #endregion Variables

        public ConnectionRotatedFilter(bool checkConnectionRotatedParameter= true)
        {
            _checkConnectionRotatedParameter = checkConnectionRotatedParameter;
        }

        /// <summary>
        /// The first matching branch decides. If its test fails, control drops to the final false
        /// without trying later branches. For example, a duct lining is an MEPCurve, so it is
        /// rejected without its parameters being examined.
        /// </summary>
        public virtual bool AllowElement(Element element)
        {

            try
            {

                if (element is MEPCurve)
                {
                    if (element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_DuctLinings)
                        return true;
                }
                else if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                {
                    if (element.GetLocationCurveCurveRecalculated() != null)
                    {
                        return true;
                    }
                }
                else if (_checkConnectionRotatedParameter)
                {
                    bool isTypeParameter = false;
                    var p = element.GetParameter_InstanceOrType(HangersManager.ConnectionRotated_ParameterName, ref isTypeParameter);
                    // Both the double storage and the angle spec are required, so a same-named
                    // text or length parameter does not qualify.
                    if (p != null && p.StorageType == StorageType.Double && p.Definition.GetDataType() == SpecTypeId.Angle)
                        return true;


                }
                else if(element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructConnections)
                {
                    if (_checkIfIsSmatHanger)
                        return IsSmartHanger(element);
                    else return true;
                }
            }
            catch (Exception)
            {

            }

            return false;
        }

        /// <summary>
        /// Returns true if the element has either the distance-to-wall or the distance-to-deck
        /// parameter. A null element or an exception gives false.
        /// </summary>
        private bool IsSmartHanger(Element element)
        {
            try
            {
                if (element != null)
                {
                    if (element.GetParameter(HangersManager.DistanceToWall_ParameterName) is Parameter wallDist)
                    {
                        if (wallDist != null)
                        {
                            return true;
                        }
                    }
                    if (element.GetParameter(HangersManager.DistanceToDeck_ParameterName) is Parameter deckDist)
                    {
                        if (deckDist != null)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Always false, so faces, edges and points cannot be picked, only whole elements through
        /// AllowElement.
        /// </summary>
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }
}
