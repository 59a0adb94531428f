/*
 * Defines a generic contract that splits a list into groups, returned as a list of lists.
 */
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    public interface IElementsGrouper<T>
    {
        List<List<T>> GroupElements(List<T> items);
    }
}
