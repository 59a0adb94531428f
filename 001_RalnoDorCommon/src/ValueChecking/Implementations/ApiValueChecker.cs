/*
 * Checks that an object's text can be turned into a Revit internal value for one unit spec, and
 * records why when it cannot. The document and spec are fixed at construction. Each CheckValue
 * call clears CheckMessage, asks MyUnit to convert the value's ToString text, and returns the
 * conversion's own success flag.
 */
using System;
using RalnoDor.Common.ValueChecking.Interfaces;
using RalnoDor.Revit.UnitUtilities;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueChecking.Implementations
{
    public class ApiValueChecker : IValueCheckForObject
    {
        #region Fields

        private Document _doc;
        private string _checkMessage;
        #endregion Fields

        #region Constructors

        public ApiValueChecker(Document doc, ForgeTypeId ut)
        {
            _doc = doc;
            _ut = ut;
        }

        #endregion Constructors

        #region Properties

        public string CheckMessage
        {
            get
            {
                return _checkMessage;
            }
            set
            {
                _checkMessage = value;
            }
        }

        #endregion Properties
        /// <summary>
        /// Field initializers run before the constructor body, so this empty id is always replaced
        /// by the ut argument.
        /// </summary>
        private ForgeTypeId _ut = new ForgeTypeId();
        #region Methods

        public bool CheckValue(object val)
        {
            CheckMessage = string.Empty;
            // Stays false unless the conversion below runs and sets it through ref, so a null
            // value or an invalid spec reaches the failure messages.
            bool check = false;
            try
            {
                if (val != null)
                {
                    if (MyUnit.IsValidUnitType(_ut))
                    {
                        double k = MyUnit.ConvertToApiFromVisibleStringValue(val.ToString(), _doc, _ut, ref check);
                    }
                }
            }
            catch (System.Exception e)
            {
                CheckMessage = e.ToString();
                return false;
            }
            // An exception has already returned above, with its full text as the message. Here a
            // valid spec gives a message naming the spec's label, and any other failure gives a
            // generic one.
            if (!check && MyUnit.IsValidUnitType(_ut))
            {
                CheckMessage = "Value is not valid " + LabelUtils.GetLabelForSpec(_ut);
            }
            else if (!check)
            {
                CheckMessage = "Value could not be converted";
            }
            return check;
        }

        #endregion Methods
    }
}
