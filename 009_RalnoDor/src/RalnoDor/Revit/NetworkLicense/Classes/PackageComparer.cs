/*
 * Decides whether licensed packages match by comparing their definitions and, when both sides
 * carry them, their components. The list overload returns true on the first package equal to the
 * given one. Package equality needs both definitions present and equal on Id, Owner and Solution,
 * followed by equal component counts. Each component on the left also needs a right-side component
 * with the same definition Id whose definition has the same Name. Every overload returns false
 * rather than throwing when an argument is null or a comparison raises an exception.
 */
using System;
using System.Collections.Generic;
using Ac.Products;

namespace RalnoDor.Revit.NetworkLicense.Classes
{
    /// <summary>
    /// all usable functions for package and package definition
    /// </summary>
    public class PackageComparer
    {
        public static bool IsEqual(List<Package> pakages, Package pck2)
        {
            try
            {
                // A null or empty list, or a null package, yields false.
                if (pakages != null && pakages.Count > 0 && pck2 != null)
                {
                    foreach (var pck1 in pakages)
                    {
                        if (IsEqual(pck1, pck2))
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
        /// is true if package1 is equal to package2
        /// </summary>
        /// <param name="pck1">package1</param>
        /// <param name="pck2">package2</param>
        public static bool IsEqual(Package pck1, Package pck2)
        {
            var equal = false;
            try
            {
                if (pck1 != null && pck2 != null)
                {
                    // A missing definition on either side makes the packages unequal even if
                    // everything else matches.
                    if (pck1.Definition != null && pck2.Definition != null)
                    {
                        if (!IsEqual(pck1.Definition, pck2.Definition))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                    //compare components
                    if (pck1.Components != null && pck2.Components != null)
                    {
                        if (pck1.Components.Count != pck2.Components.Count)
                        {
                            return false;
                        }
                        // Components are paired by definition Id, not by position, so [A, B]
                        // matches [B, A]. Because pairing only searches pck2, [A, A] against [A,
                        // B] also passes when both A entries match the single A.
                        foreach (var comp1 in pck1.Components)
                        {
                            Component comp2 = null;
                            try
                            {
                                // A component with a null definition makes Find throw; that is
                                // caught and leaves comp2 null, which ends in false.
                                comp2 = pck2.Components.Find(x => x.Definition.Id == comp1.Definition.Id);
                            }
                            catch { }
                            if (comp2 == null)
                            {
                                return false;
                            }
                            if (!IsEqual(comp1, comp2))
                            {
                                return false;
                            }
                        }
                    }
                    equal = true;
                }
            }
            catch (Exception)
            {
            }
            return equal;
        }

        private static bool IsEqual(Component comp1, Component comp2)
        {
            var equal = false;
            try
            {
                // Both components and both definitions must be present, otherwise the result is
                // false.
                if (comp1 != null && comp2 != null && comp1.Definition != null && comp2.Definition != null)
                    if (IsEqual(comp1.Definition, comp2.Definition))
                    {
                        equal = true;
                    }
            }
            catch (Exception)
            {
            }
            return equal;
        }

        private static bool IsEqual(ComponentDefinition cd1, ComponentDefinition cd2)
        {
            var equal = false;
            try
            {
                if (cd1 != null && cd2 != null)
                {
                    // Definitions match only when both Id and Name are equal; a null argument or
                    // an exception gives false.
                    if (cd1.Id != cd2.Id)
                    {
                        return false;
                    }
                    if (cd1.Name != cd2.Name)
                    {
                        return false;
                    }
                    return true;
                }

            }
            catch (Exception)
            {
            }
            return equal;
        }

        public static bool IsEqual(PackageDefinition pd1, PackageDefinition pd2)
        {
            var equal = false;
            try
            {
                if (pd1 != null && pd2 != null)
                {
                    // Id, Owner and Solution must all be equal; a null argument or an exception
                    // gives false.
                    if (pd1.Id != pd2.Id)
                    {
                        return false;
                    }
                    if (pd1.Owner != pd2.Owner)
                    {
                        return false;
                    }
                    if (pd1.Solution != pd2.Solution)
                    {
                        return false;
                    }
                    return true;
                }

            }
            catch (Exception)
            {
            }
            return equal;
        }
    }
}
