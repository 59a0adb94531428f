using System;
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.Models;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes
{
    /// <summary>
    /// What every recognised cut holds: its kind, where it lies on the element and the faces it
    /// was recognised from. A cut is itself: two cuts are equal when they are the same cut.
    /// </summary>
    public abstract class CutBase : ICut
    {
        #region Constructors

        protected CutBase()
        {
        }

        /// <summary>
        /// A cut recognised from the faces of cutData.
        /// </summary>
        protected CutBase(CutInfo cutData)
        {
            CutData = cutData;
        }

        #endregion

        #region ICut

        public string GUID { get; set; } = Guid.NewGuid().ToString();
        public CutInfo CutData { get; set; }
        public CutType Type { get; set; }
        public double DistanceFromStart1 { get; set; }
        public double DistanceFromEnd1 { get; set; }
        public CutPosition Position { get; set; }

        public bool AreEqual(ICut other) => Equals(other);

        public bool Equals(ICut other) => other != null && other.GUID == GUID;

        #endregion

        /// <summary>
        /// The cut's angle on its position plane.
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        /// The plane of the element's side the cut is made from.
        /// </summary>
        public Plane CutPositionPlane { get; set; }
    }
}
