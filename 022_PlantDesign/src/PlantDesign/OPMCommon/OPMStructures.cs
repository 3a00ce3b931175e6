namespace OPMCommon.Equipment
{
    using Bentley.Geometry;

    #region Structures

    /// <summary>
    /// Structure for Datum
    /// </summary>
    public struct DatumStructure
    {

        /// <summary>
        /// Datum Name 
        /// </summary>
        public string DatumName;
        /// <summary>
        /// Datum Origin
        /// </summary>
        public DPoint3d Origin;
        /// <summary>
        /// Datum Z Axis Point
        /// </summary>
        public DPoint3d ZAxisPt;
        /// <summary>
        /// Datum Y Axis Point
        /// </summary>
        public DPoint3d YAxisPt;
        /// <summary>
        /// Datum Z Axis
        /// </summary>
        public DVector3d ZAxis
        {
            get
            {
                // Computes ZAxisPt minus Origin without normalising. For example, origin (1,2,3)
                // and ZAxisPt (1,2,8) give (0,0,5). The length equals the distance between the two
                // points, and it is zero if they coincide.
                DPoint3d pts = DPoint3d.FromSumOf(ref this.Origin, -1, ref this.ZAxisPt, 1);
                return (DVector3d.FromXYZ(pts.X, pts.Y, pts.Z));
            }
        }
        /// <summary>
        /// Datum Y Axis
        /// </summary>
        public DVector3d YAxis
        {
            get
            {
                // YAxisPt minus Origin, not normalised. For example, origin (0,0,0) and YAxisPt
                // (0,3,0) give (0,3,0).
                DPoint3d pts = DPoint3d.FromSumOf(ref this.Origin, -1, ref this.YAxisPt, 1);
                return (DVector3d.FromXYZ(pts.X, pts.Y, pts.Z));
            }
        }

        /// <summary>
        /// Whether Datum is being used or not
        /// </summary>
        public int used;

        /// <summary>
        /// Whether Datum is created By User or script
        /// </summary>
        public bool userDefined;
    }
}





    #endregion
