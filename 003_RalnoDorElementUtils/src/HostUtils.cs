/*
 * Static helpers that find which element hosts a given element and, the other way round, which
 * elements a given host carries in a Revit document. Single-element lookups read Revit host
 * properties, the host-id parameter or a rebar host. Reverse searches gather candidates whose
 * bounding boxes meet the host's bounding box. They then test each candidate with a host check:
 * GetElementHostSimple, a caller-supplied function, or matching slab-edge geometry.
 * GetHostedElements breaks each match down into its lowest-level subcomponents and recurses with
 * those as new hosts. The class keeps no state, and most methods swallow exceptions, returning
 * null, None, or an empty or partial list.
 */
using RalnoDor.ElementUtils.GeometryUtils;
using RalnoDor.Geometry;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// All members are static and the class has no fields, so calls need no setup and may come in
    /// any order.
    /// </summary>
    public class HostUtils
    {
        /// <summary>
        /// Get family host.
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <returns></returns>
        public static Element GetHost(FamilyInstance familyInstance)
        {
            // A null instance and any exception thrown while reading Host both end in the same
            // null result.
            try
            {
                if (familyInstance != null)
                {
                    return familyInstance.Host;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Get opening host.
        /// </summary>
        /// <param name="openingOrInstance"></param>
        /// <returns></returns>
        public static Element GetHost(Element openingOrInstance)
        {
            try
            {
                // Only Opening and FamilyInstance are handled; any other element type, or null,
                // falls through to the null return.
                if (openingOrInstance is Opening)
                {
                    return (openingOrInstance as Opening).Host;
                }
                else if (openingOrInstance is FamilyInstance)
                {
                    // The cast makes overload resolution pick the FamilyInstance overload; passing
                    // the Element-typed variable would call this method again without end.
                    return GetHost(openingOrInstance as FamilyInstance);
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Получить тип хоста семейства.
        /// </summary>
        /// <param name="familySymbol"></param>
        /// <returns></returns>
        public static FamilyHostingBehavior GetFamilyHostingBehavior(FamilySymbol familySymbol)
        {
            // None is the fallback when the hosting parameter is absent and the helper returns -1,
            // when the value is negative, or when reading throws (for example on a null symbol).
            var hostingBehavior = FamilyHostingBehavior.None;
            try
            {
                // The value is read from the symbol's owning Family, not from the symbol, so every
                // type of one family gives the same answer.
                var paramValue = ParameterUtilsAc.GetParameterValueAsInteger(familySymbol.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, -1);
                if (paramValue >= 0)
                {
                    // The stored integer is cast straight to the enum, so the result is whatever
                    // member that number maps to.
                    hostingBehavior = (FamilyHostingBehavior)paramValue;
                }
            }
            catch (Exception)
            {
            }

            return hostingBehavior;
        }

        /// <summary>
        /// Получить тип хоста семейства.
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        public static FamilyHostingBehavior GetFamilyHostingBehavior(Family family)
        {
            var hostingBehavior = FamilyHostingBehavior.None;
            try
            {
                // Same logic as the symbol overload, applied directly to the family.
                var paramValue = ParameterUtilsAc.GetParameterValueAsInteger(family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, -1);
                if (paramValue >= 0)
                {
                    hostingBehavior = (FamilyHostingBehavior)paramValue;
                }
            }
            catch (Exception)
            {
            }

            return hostingBehavior;
        }

        /// <summary>
        /// A call that passes only the element binds to this overload rather than the one with the
        /// optional flag, because C# prefers the candidate that needs no default arguments.
        /// </summary>
        public static List<Element> GetInserts(Element hostElement)
        {
            //объекты, добавляющие материалы в "хост"
            List<Element> inserts = new List<Element>();
            // Anything that is not a HostObject, including null, yields an empty list.
            if (hostElement is HostObject)
            {
                var hostObj = hostElement as HostObject; //host element as "host object"
                List<ElementId> insertsIds = new List<ElementId>(); //list of "inserts" id's
                //find included "inserts"
                foreach (ElementId id in hostObj.FindInserts(true, true, true, true))
                {
                    var el = CollectorUtils.GetElement(hostObj.Document, id);
                    // Ids that CollectorUtils.GetElement cannot resolve to an element are dropped
                    // rather than added as null.
                    if (el != null)
                    {
                        inserts.Add(el);
                    }
                }
            }

            return inserts;
        }

        /// <summary>
        /// Same as the single-argument overload, except that shadows are included only when
        /// includeShadows is true.
        /// </summary>
        public static List<Element> GetInserts(Element hostElement, bool includeShadows = true)
        {
            //объекты, добавляющие материалы в "хост"
            List<Element> inserts = new List<Element>();
            if (hostElement is HostObject)
            {
                var hostObj = hostElement as HostObject; //host element as "host object"
                List<ElementId> insertsIds = new List<ElementId>(); //list of "inserts" id's
                //find included "inserts"
                foreach (ElementId id in hostObj.FindInserts(true, includeShadows, true, true))
                {
                    var el = CollectorUtils.GetElement(hostObj.Document, id);
                    if (el != null)
                    {
                        inserts.Add(el);
                    }
                }
            }

            return inserts;
        }

        /// <summary>
        /// Returns only shadow inserts of a HostObject; non-host input gives an empty list.
        /// </summary>
        public static List<Element> GetShadowInserts(Element hostElement)
        {
            //объекты, добавляющие материалы в "хост"
            List<Element> inserts = new List<Element>();
            if (hostElement is HostObject)
            {
                var hostObj = hostElement as HostObject; //host element as "host object"
                List<ElementId> insertsIds = new List<ElementId>(); //list of "inserts" id's
                //find included "inserts"
                foreach (ElementId id in hostObj.FindInserts(false, true, false, false))
                {
                    var el = CollectorUtils.GetElement(hostObj.Document, id);
                    if (el != null)
                    {
                        inserts.Add(el);
                    }
                }
            }

            return inserts;
        }

        public static Element GetHostFromHostFace(FamilyInstance familyInstance)
        {
            try
            {
                // The element that owns the face reference wins over Host; Host is used only when
                // there is no host face or the face reference has an invalid element id.
                if(familyInstance.HostFace!=null && familyInstance.HostFace.ElementId!=ElementId.InvalidElementId)
                {
                    return CollectorUtils.GetElement(familyInstance.Document, familyInstance.HostFace.ElementId);
                }
                else
                {
                    return familyInstance.Host;
                }
            }
            catch(Exception)
            {

            }

            // Reached when the instance is null or reading either property throws.
            return null;
        }

        /// <summary>
        /// Получить экземпляры семейств, размещённые на хосте.
        /// </summary>
        /// <param name="hostElement"></param>
        /// <returns></returns>
        public static List<FamilyInstance> GetHostedFamilyInstanceElementsSimple(Element hostElement)
        {
            // The result is null when the host has no usable outline, but is an empty list when
            // nothing matches or the query throws.
            var hostedElements = new List<FamilyInstance>();

            try
            {
                var outline = BoundingBoxUtils.GetOutline(hostElement.get_BoundingBox(null));
                if (outline == null)
                {
                    return null;
                }

                // This filter has no tolerance, so an instance must actually meet the host's box
                // to be considered.
                BoundingBoxIntersectsFilter intersectsFilter = new BoundingBoxIntersectsFilter(outline);
                var modelElementsCollector = new FilteredElementCollector(hostElement.Document);
                // Both curve-driven and point-placed instances are collected, and the host check
                // below keeps only those hosted on this element.
                modelElementsCollector.OfClass(typeof(FamilyInstance)).
                    WhereElementIsNotElementType().WherePasses(intersectsFilter);

                foreach (var familyInstance in modelElementsCollector)
                {
                    try
                    {
                        var fi = familyInstance as FamilyInstance;
                        // Only the direct Host is compared, so nested or face-based instances
                        // whose Host is another element are not returned; an exception on one
                        // instance skips just that one.
                        if (fi?.Host != null && fi.Host.Id == hostElement.Id)
                        {
                            hostedElements.Add(fi);
                        }
                    }
                    catch { }
                }
            }
            catch { }
            
            return hostedElements;
        }

        /// <summary>
        /// This version scans a caller-supplied element list instead of querying the document, and
        /// accepts several hosts at once; an element matches when its host equals any of them.
        /// </summary>
        public static List<Element> GetHostedElements<T>(List<T> hostElements, Func<Element, Element> getHostElementCS, bool skipParts, bool skipWindowsDoors, IList<Element> allElements)
            where T : Element
        {
            var hostedElements = new List<Element>();

            try
            {
                // The list is walked from the last index to the first, so results appear in
                // reverse list order, with recursive finds inserted right after their parent's
                // subcomponents.
                for (int i = allElements.Count - 1; i >= 0; i--)
                {
                    var el = allElements[i];
                    try
                    {
                        // Doors and windows are skipped by comparing integer category ids, and
                        // only when the element has a category.
                        if (skipWindowsDoors&&el.Category!=null)//пропустить элемент с категорией двери и окна
                        {
                            if (el.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows ||
                                el.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                            {
                                continue;
                            }
                        }

                        if (el is Rebar)//для арматуры
                        {
                            var rebar = el as Rebar;
                            var hostId = rebar.GetHostId();
                            // Rebar is matched through GetHostId; its lowest-level subcomponents
                            // go straight into the result through the ref list, and no recursion
                            // follows for rebar.
                            if (hostElements.Any(h => h.Id == hostId))
                            {
                                SubComponentsUtils.GetAllLowestLevelSubcomonents(rebar, ref hostedElements, true);
                            }
                        }
                        else if(el is FamilyInstance)//для семейств
                        {
                            var fi = el as FamilyInstance;
                            if (fi.Host != null && hostElements.Any(h => h.Id == fi.Host.Id))
                            {
                                // Subcomponents are collected in a separate list so they can be
                                // both appended and reused as the host set for the recursive call.
                                List<Element> subcomponents = new List<Element>();
                                SubComponentsUtils.GetAllLowestLevelSubcomonents(fi, ref subcomponents, true);
                                hostedElements.AddRange(subcomponents);

                                // The recursion rescans the same allElements list with the
                                // subcomponents as hosts, picking up elements hosted on a nested
                                // part of the instance.
                                hostedElements.AddRange(GetHostedElements(subcomponents, getHostElementCS, skipParts, skipWindowsDoors, allElements));
                            }
                        }
                        else if(el!=null)//для других элементов
                        {
                            // Openings are never returned, even when the host function would map
                            // them to a matching host.
                            if(el is Opening)
                            {
                                continue;
                            }

                            // hostIsPart stays true for non-part elements so they reach the
                            // subcomponent step; a split part sets it false and leaves host null,
                            // so it is never added.
                            bool hostIsPart = true;//для деталей - примыкан ли элемент к детали
                            Element host = null;

                            if (el.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_Parts)
                            {
                                if (skipParts)
                                {
                                    continue;
                                }

                                var part = el as Part;
                                hostIsPart = !PartUtilities.PartUtilities.IsPartSplitted(part);
                                if (hostIsPart)
                                {
                                    host = PartUtilities.PartUtilities.GetPartsHost(part);
                                }
                            }
                            else if(el is SlabEdge)
                            {
                                // A slab edge has no host to read, so its host is taken as the
                                // first Floor among the hosts that shares an edge curve with it.
                                var fl = hostElements.Find(x => x is Floor && IsSlabEdgeHostebByElement(el, x));
                                if (fl != null)
                                {
                                    host = fl;
                                }
                            }
                            else
                            {
                                // Every other element type is resolved through the caller's host
                                // function, which may return null to mean no match.
                                host = getHostElementCS.Invoke(el);
                            }

                            if (host!=null && hostElements.Any(h => h.Id == host.Id))
                            {
                                //добавить субкомпоненты
                                if (hostIsPart)
                                {
                                    List<Element> subcomponents = new List<Element>();
                                    SubComponentsUtils.GetAllLowestLevelSubcomonents(el, ref subcomponents, true);
                                    hostedElements.AddRange(subcomponents);
                                    hostedElements.AddRange(GetHostedElements(subcomponents, getHostElementCS, skipParts, skipWindowsDoors, allElements));
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
            catch
            { 

            }

            return hostedElements;
        }

        /// <summary>
        /// Document-wide version for one host, using a bounding-box query padded by 0.1 internal
        /// units. It returns null when the host has no outline.
        /// </summary>
        public static List<Element> GetHostedElements(Element hostElement, Func<Element, Element> getHostElementCS, bool skipParts, bool skipWindowsDoors)
        {
            // Despite its name, this list gathers every matched element and its subcomponents, not
            // only rebar.
            var rebars = new List<Element>();

            try
            {
                var outline = BoundingBoxUtils.GetOutline(hostElement.get_BoundingBox(null));
                if (outline == null)
                {
                    return null;
                }

                BoundingBoxIntersectsFilter intersectsFilter = new BoundingBoxIntersectsFilter(outline, 0.1);
                var modelElementsCollector = new FilteredElementCollector(hostElement.Document);
                modelElementsCollector.WhereElementIsNotElementType();

                //если проверяться парта
                if (CategoryUtils.IsElementOfCategory(hostElement, BuiltInCategory.OST_Parts))
                {
                    //решена проблема с неправильной арматурой, которая тоже была детально мадела: только детальную модель элемента
                    modelElementsCollector.WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Parts, true));
                }

                // Both filters apply together, so a candidate must pass the category exclusion, if
                // added, and the bounding-box test.
                modelElementsCollector.WherePasses(intersectsFilter);

                foreach (var el in modelElementsCollector)
                {
                    try
                    {
                        if (skipWindowsDoors && el.Category != null)//пропустить элемент с категорией двери и окна
                        {
                            if (el.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows || 
                                el.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                            {
                                continue;
                            }
                        }

                        if (el is Rebar)
                        {
                            var rebar = el as Rebar;
                            // Rebar counts only when its host id equals this host's id; its
                            // lowest-level subcomponents are appended directly.
                            if (rebar.GetHostId() == hostElement.Id)
                            {
                                SubComponentsUtils.GetAllLowestLevelSubcomonents(rebar, ref rebars, true);
                            }
                        }
                        else if(el is FamilyInstance)//для семейств
                        {
                            var fi = el as FamilyInstance;
                            if (fi.Host != null && fi.Host.Id == hostElement.Id)
                            {
                                List<Element> subcomponents = new List<Element>();
                                SubComponentsUtils.GetAllLowestLevelSubcomonents(fi, ref subcomponents, true);
                                rebars.AddRange(subcomponents);
                                // Each subcomponent is recursed on through this same method, so
                                // every level runs a fresh bounding-box query around that
                                // subcomponent, unlike the list overload, which rescans a fixed
                                // list.
                                subcomponents.ForEach(x =>
                                {
                                    rebars.AddRange(GetHostedElements(x, getHostElementCS, skipParts, skipWindowsDoors));
                                });
                            }
                        }
                        else if(el!=null)
                        {
                            // Openings are skipped here too.
                            if (el is Opening)
                            {
                                continue;
                            }
                            bool hostIsPart = true;//для деталей - примыкан ли элемент к детали
                            Element host = null;

                            // Parts are identified by category; a split part gets no host and is
                            // dropped by the check below.
                            if (el.Category?.Id?.IntegerValue == (int)BuiltInCategory.OST_Parts)
                            {
                                if (skipParts)
                                {
                                    continue;
                                }

                                var part = el as Part;
                                hostIsPart = !PartUtilities.PartUtilities.IsPartSplitted(part);
                                if (hostIsPart)
                                {
                                    host = PartUtilities.PartUtilities.GetPartsHost(part);
                                }
                            }
                            else if (el is SlabEdge)
                            {
                                // A slab edge is accepted when one of its edge curves coincides
                                // with one of the host's edges.
                                if (IsSlabEdgeHostebByElement(el, hostElement))
                                {
                                    host = hostElement;
                                }
                            }
                            else
                            {
                                //определить хост элемента
                                host = getHostElementCS.Invoke(el);
                            }

                            // Requires a matching host and an unsplit part, or a non-part; only
                            // then are subcomponents added and recursed on.
                            if (host != null && host.Id == hostElement.Id && hostIsPart)
                            {
                                //добавить субкомпоненты
                                List<Element> subcomponents = new List<Element>();
                                SubComponentsUtils.GetAllLowestLevelSubcomonents(el, ref subcomponents, true);
                                rebars.AddRange(subcomponents);
                                subcomponents.ForEach(x =>
                                {
                                    rebars.AddRange(GetHostedElements(x, getHostElementCS, skipParts, skipWindowsDoors));
                                });
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {

            }

            return rebars;
        }

        /// <summary>
        /// get elements with the same host.
        /// </summary>
        /// <param name="hostElement"></param>
        /// <param name="getHostElementCS">get hosted element method</param>
        /// <param name="skipParts">skip parts when get</param>
        /// <returns></returns>
        public static List<Element> GetHostedElements(Element hostElement, Func<Element, Element> getHostElementCS, bool skipParts = false)
        {
            // Shortcut that always skips doors and windows.
            return GetHostedElements(hostElement, getHostElementCS, skipParts, true);
        }

        /// <summary>
        /// только По-быстрому
        /// </summary>
        /// <param name="hostElement"></param>
        /// <param name="allElements"></param>
        /// <param name="getHostElementCS"></param>
        /// <param name="skipParts"></param>
        /// <returns></returns>
        public static List<Element> GetHostedElements(Element hostElement, List<Element> allElements, Func<Element, Element> getHostElementCS, bool skipParts = false)
        {
            // Wraps the single host in a list and rescans the given elements, so no new document
            // query runs; doors and windows are always skipped.
            return GetHostedElements(new List<Element>() { hostElement }, getHostElementCS, skipParts, true, allElements);
        }

        /// <summary>
        /// Получить массив слаб-эдж для элемента el.
        /// </summary>
        /// <param name="el"></param>
        /// <returns></returns>
        private static List<Element> GetSlabEdgesFromElement(Element el)
        {
            // Gathers slab edges within 0.1 of the element's bounding box that share an edge curve
            // with it; returns null when there is no outline, and a possibly partial list on
            // error.
            var slabs = new List<Element>();
            try
            {
                var outline = BoundingBoxUtils.GetOutline(el.get_BoundingBox(null));
                if (outline == null)
                {
                    return null;
                }

                BoundingBoxIntersectsFilter intersectsFilter = new BoundingBoxIntersectsFilter(outline, 0.1);
                var modelElementsCollector = new FilteredElementCollector(el.Document);
                modelElementsCollector.WhereElementIsNotElementType().OfClass(typeof(SlabEdge));
                modelElementsCollector.WherePasses(intersectsFilter);

                foreach (var slabEdge in modelElementsCollector)
                {
                    if (IsSlabEdgeHostebByElement(slabEdge, el))
                    {
                        slabs.Add(slabEdge);
                    }
                }
            }
            catch { }
            return slabs;
        }

        /// <summary>
        /// Является ли переданный элемент хостом слабэджа.
        /// </summary>
        /// <param name="slabEdge"></param>
        /// <param name="el"></param>
        /// <returns></returns>
        private static bool IsSlabEdgeHostebByElement(Element slabEdge, Element el)
        {
            try
            {
                // Returns false for a null argument or when both arguments are the same element.
                if (slabEdge != null && el != null && slabEdge.Id != el.Id)
                {
                    var slabEdgeEdges = RalnoDor.ElementUtils.GeometryUtils.EdgeExtensionUtils.GetEdgesAsCurves(slabEdge);
                    var elCurves = RalnoDor.ElementUtils.GeometryUtils.EdgeExtensionUtils.GetEdgesAsCurves(el);
                    // True as soon as any slab-edge curve equals any element curve within 0.0001;
                    // for example, a slab edge built along one floor boundary edge shares that
                    // curve and matches.
                    return slabEdgeEdges.Any(x => elCurves.Any(y => RalnoDor.Geometry.CurveUtils.IsCurvesEqual(x, y, 0.0001)));
                }
            }
            catch { }
            return false;
        }

        public static List<Element> GetSweeps(HostObject host, View v)
        {
            var sweeps = new List<Element>();
            try
            {
                // Setting the view makes get_Geometry return the geometry as shown in that view,
                // which decides which sweep instances appear.
                var options = new Options();
                options.View = v;
                foreach (GeometryInstance gi in host.get_Geometry(options).Where(x => x is GeometryInstance))
                {
                    // The element added is the instance's Symbol, a type, not the sweep instance
                    // itself; a symbol with a null category throws and ends the loop with the
                    // sweeps found so far.
                    if (gi.Symbol != null && gi.Symbol.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Cornices)
                    {
                        sweeps.Add(gi.Symbol);
                    }
                }
            }
            catch
            {

            }
            return sweeps;
        }

        /// <summary>
        /// Определить какие категории элементов имеет хост.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="hostedCategories"></param>
        public static void FindWhatCategoriesElementHosts(Element element, ref Dictionary<string, Category> hostedCategories)
        {
            // Adds to the caller's dictionary the category of each element whose simple host is
            // this element, keyed by category name.
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if(bb!=null)
            {
                // The box is enabled if it was not, so the Enabled check below always passes for a
                // non-null box.
                if (!bb.Enabled)
                {
                    bb.Enabled = true;
                }

                if (bb.Enabled)
                {
                    Outline outline = null;
                    try
                    {
                        // If Outline construction fails, outline stays null and the filter
                        // constructor below receives null; only the construction itself is
                        // guarded.
                        outline = new Outline(bb.Min, bb.Max);
                    }
                    catch { }

                    BoundingBoxIntersectsFilter bbIntersectFilter = new BoundingBoxIntersectsFilter(outline);

                    var collector = new FilteredElementCollector(element.Document);
                    // No class or category filter is applied, so every element meeting the box is
                    // tested with the host check.
                    var elements = collector.WherePasses(bbIntersectFilter).ToElements();
                    var elId = element.Id;
                    foreach (var el in elements)
                    {
                        if (IsElementHostedByOtherElement(el, elId))
                        {
                            if (el.Category != null)
                            {
                                try
                                {
                                    // Dictionary.Add throws on a repeated name; the catch keeps
                                    // the first category seen for each name.
                                    hostedCategories.Add(el.Category.Name, el.Category);
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Определить какие категории элементов имеет хост.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="hostedCategories"></param>
        public static void FindWhatCategoriesElementHosts(Element element, ref List<Category> hostedCategories)
        {
            // List version of the category search; entries already in the caller's list are kept,
            // and new ones are added only if no category with the same Id is present.
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if (bb != null)
            {
                if (!bb.Enabled)
                {
                    bb.Enabled = true;
                }

                if (bb.Enabled)
                {
                    Outline outline = null;
                    try
                    {
                        outline = new Outline(bb.Min, bb.Max);
                    }
                    catch { }

                    BoundingBoxIntersectsFilter bbIntersectFilter = new BoundingBoxIntersectsFilter(outline);

                    var collector = new FilteredElementCollector(element.Document);
                    var elements = collector.WherePasses(bbIntersectFilter).ToElements();
                    var elId = element.Id;
                    foreach (var el in elements)
                    {
                        if (IsElementHostedByOtherElement(el, elId))
                        {
                            if (el.Category != null)
                            {
                                try
                                {
                                    // Deduplication is by category Id, not by name as in the
                                    // dictionary overload.
                                    if (!hostedCategories.Any(x => x.Id == el.Category.Id))
                                    {
                                        hostedCategories.Add(el.Category);
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Найти элементы в докуменете, которые хостятся на переданный элемент, используя BoundingBox и BoundingBoxIntersectFilter.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<Element> FindElementsHostetByElement(Element element, Document doc)
        {
            // Returns elements whose simple host is the given element, searching the passed
            // document rather than element.Document; an element with no bounding box yields an
            // empty list.
            var hostedElements = new List<Element>();
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if (bb != null)
            {
                if (!bb.Enabled)
                {
                    bb.Enabled = true;
                }

                if (bb.Enabled)
                {
                    Outline outline = null;
                    try
                    {
                        outline = new Outline(bb.Min, bb.Max);
                    }
                    catch { }

                    BoundingBoxIntersectsFilter bbIntersectFilter = new BoundingBoxIntersectsFilter(outline);

                    var collector = new FilteredElementCollector(doc);
                    var elements = collector.WherePasses(bbIntersectFilter).ToElements();
                    var elId = element.Id;
                    foreach (var el in elements)
                    {
                        // The host test goes through GetElementHostSimple, so face-based or
                        // parameter-hosted elements match only when that lookup resolves them.
                        if (IsElementHostedByOtherElement(el, elId))
                        {
                            hostedElements.Add(el);
                        }
                    }

                    return hostedElements;
                }
            }
            return hostedElements;
        }

        /// <summary>
        /// Проверяет размещён ли переданный элемент на переданном хосте.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="neededHostId"></param>
        /// <returns></returns>
        private static bool IsElementHostedByOtherElement(Element element, ElementId neededHostId)
        {
            // Resolves the candidate's host and compares ids; an unresolved host means not hosted.
            var hostEl = GetElementHostSimple(element);
            return hostEl != null && hostEl.Id == neededHostId;
        }

        /// <summary>
        /// Получить хост в упрощённом методе.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Element GetElementHostSimple(Element element)
        {
            //попробовать найти параметр хоста
            try
            {
                //если параметр хоста есть
                Element ret = null;
                // The HOST_ID_PARAM value is tried first; if it is missing or its id does not
                // resolve to an element, type-specific properties are checked next.
                var parHost = ParameterUtilsAc.GetParameter(element, BuiltInParameter.HOST_ID_PARAM);
                if (parHost != null)
                {
                    ret = CollectorUtils.GetElement(element.Document, parHost.AsElementId());
                    if (ret != null)
                    {
                        return ret;
                    }
                }

                //если не вошло в предыдущий код
                try
                {
                    if (element is FamilyInstance)
                    {
                        var fi = element as FamilyInstance;
                        if (fi.Host != null)
                        {
                            // A family instance reports its Host first; with no host, a
                            // SuperComponent that is a FamilyInstance is returned, so a nested
                            // instance reports its parent.
                            return fi.Host;
                        }
                        else if (fi.SuperComponent != null)
                        {
                            var sc = fi.SuperComponent;
                            if (sc is FamilyInstance)
                            {
                                return sc;
                            }
                        }
                    }
                    else if (element is Opening)
                    {
                        var opening = element as Opening;
                        if (opening.Host != null)
                        {
                            // Openings and divided surfaces expose Host directly and are returned
                            // only when it is non-null.
                            return opening.Host;
                        }
                    }
                    else if (element is DividedSurface)
                    {
                        var divSurf = element as DividedSurface;
                        if (divSurf.Host != null)
                        {
                            return divSurf.Host;
                        }
                    }
                    else if (element is Rebar)
                    {
                        //для арматуры
                        //попробовать определить хост для арматуры
                        //парт не определяется по арматуре, так как тогда арматура определется отдельно от детали
                        var host = RebarUtils.GetHost(element as Rebar);
                        // Rebar uses RebarUtils.GetHost; a null result falls through to the final
                        // null.
                        if (host != null)
                        {
                            return host;
                        }
                    }
                }
                catch
                {

                }
            }
            catch
            {
            }
            // Reached when no lookup finds a host or any step throws.
            return null;
        }
    }
}
