/*
 * Defines a contract for a parsed cut. It holds its GUID, raw cut data, type, position flags and
 * distances from both beam ends, plus equality against other cuts through both IEquatable and
 * AreEqual.
 */
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.Models;
using System;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes
{
    public interface ICut: IEquatable<ICut>
    {
        string GUID { get; set; }
        CutInfo CutData { get; set; }
        CutType Type { get; set; }

        double DistanceFromStart1 { get; set; }//For BP.L
        double DistanceFromEnd1 { get; set; }//For BP.R

        CutPosition Position { get; set; }

        bool AreEqual(ICut other);


    }
}
