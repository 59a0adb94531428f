/*
 * Writes a value back to a parameter found by internal name, looking on the element first and then
 * on its type. Returns NoParameter when neither has it, Ok when Revit accepts the set, and Err
 * otherwise.
 */
using Autodesk.Revit.DB;
using RalnoDor.Common.ValueProviders;
using RalnoDor.ElementUtils;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Controllers;
using System;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Controllers
{
    public class SMParameterWriter
    {
        public static RenumberSetParameterResult SetParameterValueFromDBValue(Element element, SMParameter param, object value)
        {
            var e = RenumberSetParameterResult.Ok;

            // If the type lookup throws, the exception is swallowed and p stays null, which leads
            // to NoParameter.
            Parameter p = ParameterUtilsAc.GetParameter(element, param.InternalName);
            if (p == null)
            {
                try
                {
                    p = ParameterUtilsAc.GetParameter(ElementInfoUtils.GetObjectTypeAsElement(element), param.InternalName);


                }
                catch
                {
                }
            }
            if (p != null)
            {
                var isOk = false;

                if (Microsoft.VisualBasic.Information.IsDBNull(value))
                {

                    // DBNull clears the parameter by setting a null string.
                    isOk = p.Set(Convert.ToString((string)null));

                }
                else  
                {

                    // The value is converted to the parameter's storage type, so 2.6 written to an
                    // Integer parameter becomes 3. ElementId and other storage types leave isOk
                    // false and return Err. A conversion failure is not caught.
                    switch (p.StorageType)
                    {

                        case StorageType.Double:
                            isOk = p.Set(Convert.ToDouble(value));
                            break;
                        case StorageType.Integer:
                            isOk = p.Set(Convert.ToInt32(value));
                            break;
                        case StorageType.String:
                            isOk = p.Set(Convert.ToString(value));
                            break;
                        default:
                            break;

                    }
                }

                e = isOk ? RenumberSetParameterResult.Ok : RenumberSetParameterResult.Err;
            }
            else
            {
                e = RenumberSetParameterResult.NoParameter;
            }
            return e;
        }

    }
}
