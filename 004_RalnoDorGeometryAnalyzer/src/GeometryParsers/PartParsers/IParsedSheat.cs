using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.PartParsers
{
    /// <summary>
    /// Интерфейс для обработанны х данных по листовому элементу
    /// </summary>
    public interface IParsedSheat : IParsedElement
    {
        /// <summary>
        /// Outline of the sheet element as a profile built from vectors. Corner points and cuts are
        /// held as separate properties beside it, and all three are settable, so they can be filled
        /// in separately.
        /// </summary>
        ProfileByVectors ProfileContour { get; set; }
        /// <summary>
        /// Точки углов относительно локальной оси
        /// </summary>
        BoundaryPointsByFrame CornerPoints { get; set; }
        /// <summary>
        /// Набор пропилов по элементу
        /// </summary>
        List<ICut> Cuts { get; set; }
    }
}
