/*
 * Holds a centerline path as an ordered list of start and end point pairs; CenterlineTraversal
 * owns the list and AddSegment appends segments in call order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.Components
{
    /// <summary>
    /// Start and end point of a traversal segment of a mechanical part. 
    /// </summary>
    public class CenterlineTraversalSegment
        {
        /// <summary>
        /// Stores both points as given, with no check that they differ.
        /// </summary>
        public CenterlineTraversalSegment (DPoint3d startPoint, DPoint3d endPoint)
            {
            m_StartPoint = startPoint;
            m_EndPoint = endPoint;            
            }

        /// <summary>
        /// The parameterless form sets both points to the origin explicitly.
        /// </summary>
        public CenterlineTraversalSegment ()
            {
            m_StartPoint.Init (0.0, 0.0, 0.0);
            m_EndPoint.Init (0.0, 0.0, 0.0);
            }
        
        private DPoint3d m_StartPoint;
        private DPoint3d m_EndPoint;

        public DPoint3d StartPoint 
            {
            get { return m_StartPoint; }
            set { m_StartPoint = value; }
            }

        public DPoint3d EndPoint
            {
            get { return m_EndPoint; }
            set { m_EndPoint = value; }
            }
        };

    public class CenterlineTraversal
        {
        public CenterlineTraversal ()
            {
            m_Segments = new List<CenterlineTraversalSegment> ();
            }

        private List<CenterlineTraversalSegment> m_Segments;
        /// <summary>
        /// Returns the live list rather than a copy, so edits made through it change this traversal
        /// and skip AddSegment's null check.
        /// </summary>
        public System.Collections.Generic.IList<CenterlineTraversalSegment> Segments
            {
            get { return m_Segments; }
            }
                        
        public void AddSegment (CenterlineTraversalSegment segmentToAdd)
            {
            List<CenterlineTraversalSegment> segments = m_Segments;

            // A null segment is dropped without error, so this method never adds a null entry.
            if (null != segments && null != segmentToAdd)
                {
                segments.Add (segmentToAdd);
                }
            }        
        };
    }
