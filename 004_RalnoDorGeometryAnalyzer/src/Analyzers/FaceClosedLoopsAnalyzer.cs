using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.Geometry.DataClasses;
using RalnoDor.GeometryAnalyzer.ValueObjects;

namespace RalnoDor.GeometryAnalyzer.Analyzers
{
    /// <summary>
    /// Base of the analyzers of one planar face's outline: the face, its frame vectors, the outline split into sides
    /// and the closed loops inside it, as ContourAnalyzerByVectors keeps them.
    /// </summary>
    public abstract class FaceClosedLoopsAnalyzer
    {
        #region Fields and props

        protected PlanarFace _face;
        protected FrameVectorBase _frameVectors;

        /// <summary>
        /// The face's outline by sides; set by Analyze.
        /// </summary>
        protected ProfileCurveModel faceProfileModel;

        /// <summary>
        /// The loops inside the outline, each with its polygon.
        /// </summary>
        protected List<Tuple<SimpleProfileModel, AcPolygon>> _closedLoopsOfFace = new List<Tuple<SimpleProfileModel, AcPolygon>>();

        public ProfileCurveModel Profile => faceProfileModel;

        public List<Tuple<SimpleProfileModel, AcPolygon>> ClosedLoopsOfFace => _closedLoopsOfFace;

        #endregion

        protected FaceClosedLoopsAnalyzer(PlanarFace face, FrameVectorBase frameVectors)
        {
            _face = face;
            _frameVectors = frameVectors;
        }

        /// <summary>
        /// Finds the outline's sides and the loops inside it.
        /// </summary>
        public abstract void Analyze();
    }
}
