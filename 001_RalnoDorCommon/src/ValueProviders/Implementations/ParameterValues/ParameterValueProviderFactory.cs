/*
 * Chooses a value getter and setter from how a parameter stores its data. Double, Integer and
 * String storage each map to a single provider. ElementId storage is split further by the built-in
 * parameter behind it. Every provider returned, other than the empty fallback, has
 * ParameterProvider unset, so the caller must assign it before calling Provide or SetValue.
 */
using System;
using RalnoDor.Common.ValueProviders.Implementations.ParameterValues.Double;
using RalnoDor.Common.ValueProviders.Implementations.ParameterValues.Integer;
using RalnoDor.Common.ValueProviders.Implementations.ParameterValues.String;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using RalnoDor.Repository.Data.Factory.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace RalnoDor.Common.ValueProviders.Implementations.ParameterValues
{
    public class ParameterValueProviderFactory :
        IFactory<IValueGeterAndSetter<Element, Parameter, object>, Parameter>
    {
        public IValueGeterAndSetter<Element, Parameter, object> Construct(Parameter p)
        {
            // A null parameter keeps this fallback, which reads default values and accepts writes
            // without changing anything. So does any storage type not matched below.
            IValueGeterAndSetter<Element, Parameter, object> valueProvider = new EmptyValueProvider<Element, Parameter, object>();

            if ((object)p != null)
            {
                switch (p.StorageType)
                {
                    case StorageType.Double:
                        {
                            valueProvider = new DoubleByParamValueProvider();
                            break;
                        }

                    case StorageType.Integer:
                        {
                            valueProvider = new IntegerByParamValueProvider();
                            break;
                        }

                    case StorageType.ElementId:
                        {
                            // This looks up which built-in parameter, if any, backs the id so it
                            // can be routed to a provider.
                            var bilt = ParameterUtilsAc.GetBuiltInParameterEnum(p);

                            // Category ids become Category objects and ID_PARAM gives the raw id.
                            // Every other id parameter is resolved to the element it references.
                            bool isCategoryId = bilt is BuiltInParameter.ELEM_CATEGORY_PARAM;
                            bool isElementId = bilt is BuiltInParameter.ID_PARAM;
                            if (isCategoryId)
                            {
                                valueProvider = new CategoryIdByParamValueProvider();
                            }
                            else if (isElementId)
                            {
                                valueProvider = new ElementIdByParamValueProvider();
                            }
                            else
                            {
                                valueProvider = new ElementIdAsElementByParamValueProvider();
                            }

                            break;
                        }

                    case StorageType.String:
                        {
                            valueProvider = new StringByParamValueProvider();
                            break;
                        }
                    // Storage types without a case, such as None, leave the empty fallback in
                    // place.
                    default:
                        {
                            break;
                        }
                }
            }

            // This method never returns null.
            return valueProvider;
        }
    }
}
