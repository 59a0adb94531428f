/*
 * Builds the list of parameters a sort-mark setup can offer for a set of Revit elements.
 * GetElementsWithUniqueObjectTypes first cuts the input down to one element per
 * family-and-category key, plus extra rebar shapes and one assembly and one group member.
 * CollectParameters then walks those elements. For each one it gathers instance and type
 * parameters through CollectElementPublicParameters, and it sets Exists and DisplayName on
 * configured parameter entries through CollectCheckPredefinedParams. After that, room entries are
 * added, entries without Exists are removed, and a family entry and a parts-only host entry may be
 * appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using RalnoDor.ElementUtils;
using RalnoDor.Repository;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config;
using Autodesk.Revit.DB.Structure;
using RalnoDor.ElementExtentions;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Controllers
{
    /// <summary>
    /// All members are static and no fields are kept, but CollectParameters changes the SMParameter
    /// objects held by the config's PredefinedParameters in place, so repeated calls see earlier
    /// Exists and DisplayName values.
    /// </summary>
    public class SMParameterAnalizer
    {

        /// <summary>
        /// Returns a reduced list in input order, so that parameter collection reads each kind of
        /// element once instead of every element. A null list throws at the foreach, which is
        /// outside the try block.
        /// </summary>
        public static List<Element> GetElementsWithUniqueObjectTypes(List<Element> elements)
        {
            List<Element> elementsUnique = new List<Element>();
            // Keys already taken, shared by rebar and non-rebar elements alike.
            HashSet<string> hashParameterValue = new HashSet<string>();
            // Rebar shapes already taken, across all keys.
            ElementSet setRebarShapesUnique = new ElementSet();
            foreach (Element element in elements)
            {
                string sHash = ElementInfoUtils.GetElementUniqueSpecificIdByFamilyNameAndCategory(element);
                // For a rebar with a shape, the first rebar of a key is kept, and later rebars of
                // the same key are kept only if their shape is new. Example: A(K1,S1), B(K1,S2),
                // C(K1,S1) keeps A, keeps B because S2 is new, and skips C.
                if (element is Rebar)
                {
                    RebarShape rebarShape = RebarUtils.GetRebarShape(element as Rebar);
                    if (rebarShape != null)
                    {
                        if (!hashParameterValue.Contains(sHash))
                        {
                            elementsUnique.Add(element);
                            hashParameterValue.Add(sHash);
                            // The shape is recorded even when the key decides, so a later rebar
                            // with the same key and this shape is skipped.
                            if (!setRebarShapesUnique.Contains(rebarShape)) setRebarShapesUnique.Insert(rebarShape);
                        }
                        else
                        {
                            // The key is already taken here, so a new shape is the only reason to
                            // keep this element.
                            if (!setRebarShapesUnique.Contains(rebarShape))
                            {
                                elementsUnique.Add(element);
                                setRebarShapesUnique.Insert(rebarShape);
                            }
                        }
                    }
                    else
                    {
                        // A rebar with no shape falls back to the plain key rule.
                        if (!hashParameterValue.Contains(sHash))
                        {
                            elementsUnique.Add(element);
                            hashParameterValue.Add(sHash);
                        }
                    }

                }
                else
                {
                    if (!hashParameterValue.Contains(sHash))
                    {
                        elementsUnique.Add(element);
                        hashParameterValue.Add(sHash);
                    }
                }

            }
            //add element of assembly and of group
            try
            {
                // The first element that belongs to an assembly is appended even if it is already
                // in the list, so it can appear twice.
                Element elementAssembly = elements.FirstOrDefault(x => x.AssemblyInstanceId != ElementId.InvalidElementId);
                if (elementAssembly != null)
                {
                    elementsUnique.Add(elementAssembly);
                }
                // The same applies to the first grouped element. If either lookup throws, the
                // catch keeps whatever was appended before the failure.
                Element elementGroup = elements.FirstOrDefault(x => GroupUtils.GetGroupID(x) != ElementId.InvalidElementId);
                if (elementGroup != null)
                {
                    elementsUnique.Add(elementGroup);
                }
            }
            catch { }
            return elementsUnique;
        }

        /// <summary>
        /// Returns every parameter entry that passed the existence checks: built-in defaults,
        /// public parameters of the reduced elements, room entries, and optional family and host
        /// entries.
        /// </summary>
        public static SMParameters CollectParameters(SMConfig config, List<Element> elements)
        {
            //first collect unique object types if possible
            string prefixInstance = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Instance", "Instance");
            string prefixType = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Type", "Type");
            string prefixFamily = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Family", "Family");
            string prefixHost = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Host", "Host");
            string prefixSpace = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Space", "Space");
            string prefixInstanceShared = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_InstanceShared", "Instance Shared");
            string prefixTypeShared = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_TypeShared", "Type Shared");
            List<Element> elementsUnique = GetElementsWithUniqueObjectTypes(elements);
            //default BIPs need to be posible to search by element without first search element
            SMParameters defaultBIPs = config.GetBuildInParameters();
            // Holds only the sort-mark entry. It is checked per element but never added to
            // response here, so its effect is the Exists and DisplayName set on that object.
            SMParameters predefinedBIPsChecked = new SMParameters();
            predefinedBIPsChecked.Add(config.PredefinedParameters.ParameterSortMark);

            SMParameters response = new SMParameters();
            response.AddRangeIfNotContains(defaultBIPs);
            foreach (Element element in elementsUnique)
            {
                // Each parameter found on the instance becomes an entry with Exists set to true.
                // AddRangeIfNotContains keeps the first copy when several elements share a
                // parameter.
                response.AddRangeIfNotContains(CollectElementPublicParameters(config, element, SMParameter.ParameterSource.Instance, prefixInstance, prefixType, prefixFamily, prefixHost, prefixSpace, prefixInstanceShared, prefixTypeShared));
                Element elementType = ElementInfoUtils.GetObjectTypeAsElement(element);
                if (elementType != null)
                {
                    // Elements with no type element contribute only instance parameters.
                    response.AddRangeIfNotContains(CollectElementPublicParameters(config, elementType, SMParameter.ParameterSource.Type, prefixInstance, prefixType, prefixFamily, prefixHost, prefixSpace, prefixInstanceShared, prefixTypeShared));
                }
                // This sets Exists on the default entries that the element actually carries with a
                // matching storage type, which decides whether they survive RemoveNotExisting.
                CollectCheckPredefinedParams(element, defaultBIPs, prefixInstance, prefixType, prefixFamily, prefixHost, prefixSpace);
                CollectCheckPredefinedParams(element, predefinedBIPsChecked, prefixInstance, prefixType, prefixFamily, prefixHost, prefixSpace);

                // Room entries are flagged as existing for every element kind without a lookup, so
                // they always survive the removal when there is at least one element. From/to room
                // entries are added only if some kept element is a FamilyInstance.
                config.PredefinedParameters.ParameterRoomNumber.Exists = true;
                response.AddIfNotContains(config.PredefinedParameters.ParameterRoomNumber);
                config.PredefinedParameters.ParameterRoomName.Exists = true;
                response.AddIfNotContains(config.PredefinedParameters.ParameterRoomName);
                config.PredefinedParameters.ParameterRoomId.Exists = true;
                response.AddIfNotContains(config.PredefinedParameters.ParameterRoomId);
                if (element is FamilyInstance)
                {
                    config.PredefinedParameters.ParameterFromRoomNumber.Exists = true;
                    response.AddIfNotContains(config.PredefinedParameters.ParameterFromRoomNumber);
                    config.PredefinedParameters.ParameterFromRoomName.Exists = true;
                    response.AddIfNotContains(config.PredefinedParameters.ParameterFromRoomName);
                    config.PredefinedParameters.ParameterToRoomNumber.Exists = true;
                    response.AddIfNotContains(config.PredefinedParameters.ParameterToRoomNumber);
                    config.PredefinedParameters.ParameterToRoomName.Exists = true;
                    response.AddIfNotContains(config.PredefinedParameters.ParameterToRoomName);
                }
            }
            // Drops every entry whose Exists flag is not set, including defaults that no element
            // carries.
            response.RemoveNotExisting();
            //add family parameter - only if all elements are family instances
            if (elements != null)
            {
                // All returns true for an empty list, so an empty but non-null input also reaches
                // this branch.
                if (elements.All(x => x is FamilyInstance))
                {
                    // Looks for the built-in parameter this code casts from a fixed number as a
                    // family-level entry. The config's predefined entry is used only when no such
                    // entry was collected.
                    SMParameter parameterStructuralMaterialType = response.Find(x => x.Source == SMParameter.ParameterSource.Family &&
                           x.Type == SMParameter.ParameterType.BuildInParameter &&
                           x.InternalName == ((BuiltInParameter)(-1001550)).ToString());
                    if (parameterStructuralMaterialType == null)
                    {
                        parameterStructuralMaterialType = config.PredefinedParameters.ParameterStructuralMaterialType;
                        if (parameterStructuralMaterialType != null)
                        {
                            // Exists is set to false after RemoveNotExisting has already run, so
                            // the entry stays in the result. Its value comes from the provider
                            // below rather than from a parameter lookup, and the display name gets
                            // "*" as a postfix.
                            parameterStructuralMaterialType.Exists = false;
                            parameterStructuralMaterialType.ValueProvider = new RalnoDor.Common.ValueProviders.Implementations.ElementProperties.FamilyInstanceStructuralMaterialTypeValueProvider();
                            parameterStructuralMaterialType.DisplayNamePostfix = "*";
                            parameterStructuralMaterialType.DisplayName = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Family", "Family") + ": " +
                            LabelUtils.GetLabelFor((BuiltInParameter)(-1001550));
                            response.Add(parameterStructuralMaterialType);
                        }
                    }
                }
            }
            //add host parameter - only if category is parts
            if (config.CategoryId == (int)BuiltInCategory.OST_Parts)
            {
                bool exists = response.Any(x => x.Source == SMParameter.ParameterSource.Host &&
                           x.Type == SMParameter.ParameterType.BuildInParameter &&
                           x.InternalName == ((BuiltInParameter)(-1001006)).ToString());
                if (!exists)
                {
                    // The entry stores an Integer but displays a String. Its display name reads
                    // like "Instance: Host - <label>", using the localized prefixes.
                    SMParameter parameter = new SMParameter(SpecTypeId.Custom, SMParameter.ParameterType.BuildInParameter, SMParameter.ParameterSource.HostType, SMParameter.ParameterStorageType.Integer, SMParameter.ParameterStorageType.String,
                          ((BuiltInParameter)(-1001006)).ToString(), prefixInstance + ": " + prefixHost + " - " + LabelUtils.GetLabelFor((BuiltInParameter)(-1001006)), true);
                    parameter.BIP = (BuiltInParameter)(-1001006);
                    response.Add(parameter);
                }
            }
            return response;
        }

        /// <summary>
        /// Turns every parameter in ParameterUtilsAc.ParametersSet(element) that passes the storage
        /// filter into a new entry with Exists set to true. Element-id parameters whose definition
        /// is named "Level" are skipped.
        /// </summary>
        private static SMParameters CollectElementPublicParameters(SMConfig config, Element element, SMParameter.ParameterSource source, string prefixInstance, string prefixType, string prefixFamily, string prefixHost, string prefixSpace, string prefixInstanceShared, string prefixTypeShared)
        {
            SMParameters response = new SMParameters();

            foreach (Parameter parameter in ParameterUtilsAc.ParametersSet(element))
            {
                //allow only supported storage types
                if (parameter.StorageType == StorageType.String ||
                    parameter.StorageType == StorageType.Double ||
                    parameter.StorageType == StorageType.Integer ||
                    (parameter.StorageType == StorageType.ElementId && parameter.Definition.Name != "Level"))
                {
                    SMParameter sMParameter = new SMParameter();
                    sMParameter.Type = SMParameter.ParameterType.Parameter;
                    sMParameter.InternalName = parameter.Definition.Name;
                    try
                    {
                        // Definitions that are not InternalDefinition get BIP -1. If reading the
                        // property throws, the catch leaves BIP at the SMParameter default.
                        sMParameter.BIP = (parameter.Definition as InternalDefinition)?.BuiltInParameter ?? (BuiltInParameter)(-1);
                    }
                    catch { }
                    try
                    {
                        sMParameter.ParameterUnitType = parameter.Definition.GetDataType();
                    }
                    catch { }
                    sMParameter.Source = source;
                    // In this file only Instance and Type are passed in. A shared parameter
                    // changes the source to its shared form, for example "Instance Shared:
                    // Comments" with InstanceShared instead of "Instance: Comments".
                    switch (sMParameter.Source)
                    {
                        case SMParameter.ParameterSource.Instance:
                            if (parameter.IsShared)
                            {
                                sMParameter.DisplayName = prefixInstanceShared + ": " + parameter.Definition.Name;
                                sMParameter.Source = SMParameter.ParameterSource.InstanceShared;
                            }
                            else
                            {
                                sMParameter.DisplayName = prefixInstance + ": " + parameter.Definition.Name;
                            }
                            break;
                        case SMParameter.ParameterSource.Type:
                            if (parameter.IsShared)
                            {
                                sMParameter.DisplayName = prefixTypeShared + ": " + parameter.Definition.Name;
                                sMParameter.Source = SMParameter.ParameterSource.TypeShared;
                            }
                            else
                            {
                                sMParameter.DisplayName = prefixType + ": " + parameter.Definition.Name;
                            }
                            break;
                        // The Family, Host, HostType and Space branches only name the entry. No
                        // caller in this file reaches them.
                        case SMParameter.ParameterSource.Family:
                            sMParameter.DisplayName = prefixFamily + ": " + parameter.Definition.Name;
                            break;
                        case SMParameter.ParameterSource.Host:
                            sMParameter.DisplayName = prefixInstance + ": " + prefixHost + " - " + parameter.Definition.Name;
                            break;
                        case SMParameter.ParameterSource.HostType:
                            sMParameter.DisplayName = prefixInstance + ": " + prefixHost + " - " + parameter.Definition.Name;
                            break;
                        case SMParameter.ParameterSource.Space:
                            sMParameter.DisplayName = prefixInstance + ": " + prefixSpace + " - " + parameter.Definition.Name;
                            break;
                    }
                    sMParameter.StorageType = (SMParameter.ParameterStorageType)parameter.StorageType;
                    try
                    {
                        sMParameter.DefinitionParameterType = parameter.Definition.GetDataType();
                    }
                    catch { }
                    // Element-id parameters are displayed as strings, while other storage types
                    // display as stored.
                    sMParameter.DisplayType = (SMParameter.ParameterStorageType)(parameter.StorageType == StorageType.ElementId ? (int)StorageType.String : (int)parameter.StorageType);
                    sMParameter.Exists = true;
                    response.Add(sMParameter);
                }
            }
            return response;
        }

        /// <summary>
        /// For each entry, finds the element that Source points at, looks up the parameter on it,
        /// and on a storage-type match sets Exists to true and, when UseDefaultName is set,
        /// rebuilds DisplayName. Entries are changed in place and nothing is returned.
        /// </summary>
        private static void CollectCheckPredefinedParams(Element element, SMParameters parametersToCheck, string prefixInstance, string prefixType, string prefixFamily, string prefixHost, string prefixSpace)
        {
            //check itif all default paramters exists or predefined - if one of them, then will add
            foreach (SMParameter parameterItem in parametersToCheck)
            {
                Element elementWithParameter = null;
                // Sources not listed leave elementWithParameter null, so those entries are
                // skipped.
                switch (parameterItem.Source)
                {
                    case SMParameter.ParameterSource.Instance:
                        elementWithParameter = element;
                        break;
                    case SMParameter.ParameterSource.Type:
                        elementWithParameter = ElementInfoUtils.GetObjectTypeAsElement(element);
                        break;
                    case SMParameter.ParameterSource.Family:
                        // A family element is found only for a FamilyInstance whose Symbol is set.
                        // Other elements leave the entry untouched.
                        if (element is FamilyInstance)
                        {
                            FamilyInstance famInstance = element as FamilyInstance;
                            if (famInstance.Symbol != null)
                            {
                                elementWithParameter = famInstance.Symbol.Family;
                            }
                        }
                        break;
                    case SMParameter.ParameterSource.Host:
                        elementWithParameter = ElementInfoCS.GetHostData(element).HostElement;
                        break;
                    case SMParameter.ParameterSource.HostType:
                        ElementInfoCS hostData = ElementInfoCS.GetHostData(element);
                        // Without a host there is no host type to check, so the entry is skipped.
                        if (hostData.HostElement != null)
                        {
                            elementWithParameter = ElementInfoUtils.GetObjectTypeAsElement(hostData.HostElement);
                        }
                        break;
                    case SMParameter.ParameterSource.Space:
                        elementWithParameter = ElementInfoCS.GetSpace(element);
                        break;
                }
                // When no element is found, Exists keeps whatever value it had before, so a result
                // from an earlier element is not cleared.
                if (elementWithParameter != null)
                {
                    Parameter parameterWithValue = null;
                    switch (parameterItem.Type)
                    {
                        case SMParameter.ParameterType.Parameter:
                            parameterWithValue = ParameterUtilsAc.GetParameter(elementWithParameter, parameterItem.InternalName);
                            break;
                        case SMParameter.ParameterType.BuildInParameter:
                            // Enum.Parse throws if InternalName is not a BuiltInParameter member
                            // name, and nothing in this method catches it.
                            BuiltInParameter bipItem = (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), parameterItem.InternalName);
                            parameterWithValue = ParameterUtilsAc.GetParameter(elementWithParameter, bipItem);
                            break;
                    }
                    if (parameterWithValue != null)
                    {
                        // A parameter with the same name but a different storage type counts as
                        // absent.
                        if ((SMParameter.ParameterStorageType)parameterWithValue.StorageType == parameterItem.StorageType)
                        {
                            switch (parameterItem.Source)
                            {
                                case SMParameter.ParameterSource.Instance:
                                    if (parameterItem.UseDefaultName)
                                    {
                                        parameterItem.DisplayName = prefixInstance + ": " + parameterWithValue.Definition.Name;
                                    }
                                    break;
                                case SMParameter.ParameterSource.Type:
                                    if (parameterItem.UseDefaultName)
                                    {
                                        parameterItem.DisplayName = prefixType + ": " + parameterWithValue.Definition.Name;
                                    }
                                    break;
                                case SMParameter.ParameterSource.Family:
                                    if (parameterItem.UseDefaultName)
                                    {
                                        parameterItem.DisplayName = prefixFamily + ": " + parameterWithValue.Definition.Name;
                                    }
                                    break;
                                case SMParameter.ParameterSource.Host:
                                    if (parameterItem.UseDefaultName)
                                    {
                                        parameterItem.DisplayName = prefixInstance + ": " + prefixHost + " - " + parameterWithValue.Definition.Name;
                                    }
                                    break;
                                case SMParameter.ParameterSource.HostType:
                                    if (parameterItem.UseDefaultName)
                                    {
                                        parameterItem.DisplayName = prefixInstance + ": " + prefixHost + " - " + parameterWithValue.Definition.Name;
                                    }
                                    break;
                                case SMParameter.ParameterSource.Space:
                                    if (parameterItem.UseDefaultName)
                                    {
                                        parameterItem.DisplayName = prefixInstance + ": " + prefixSpace + " - " + parameterWithValue.Definition.Name;
                                    }
                                    break;
                            }
                            // Exists is only ever set to true here, never reset, so finding the
                            // parameter on any one element is enough to keep the entry.
                            parameterItem.Exists = true;
                        }
                    }
                }
            }

        }
    }
}
