using System;
using Bentley.ECObjects.Instance;
using Bentley.Internal.MicroStation;

namespace Bentley.Properties.Model
    {
    /// <summary>
    /// Collects the drawing properties of a drawing model: the callout data the model's header element holds as an
    /// EC instance of class "Drawing" (ReferenceName, ViewType, ViewName, Discipline, Purpose). A value that is
    /// there may be empty; when the model holds no drawing data the collector is not valid and the values are null.
    /// </summary>
    internal class DrawingPropertiesCollectorWrapper : IDisposable
        {
        private IECInstance m_drawing;

        public bool IsValid
            {
            get { return null != m_drawing; }
            }

        public void CollectFromDrawingModel (ModelReference drawingModel)
            {
            m_drawing = null;
            Bentley.ECXAttributes.ECXAttributes.TraverseModelHeaderElement (FindDrawing, null, drawingModel, null);
            }

        private bool FindDrawing (IECInstance ecInstance, object userObj)
            {
            if (!ecInstance.ClassDefinition.Name.Equals ("Drawing"))
                return false;

            m_drawing = ecInstance;
            return true;
            }

        private string GetValue (string accessString)
            {
            if (null == m_drawing)
                return null;

            IECPropertyValue value = m_drawing.FindPropertyValue (accessString);
            return (null == value || value.IsNull) ? String.Empty : value.StringValue;
            }

        public string ReferenceName { get { return GetValue ("ReferenceName"); } }
        public string ViewType      { get { return GetValue ("ViewType"); } }
        public string ViewName      { get { return GetValue ("ViewName"); } }
        public string Discipline    { get { return GetValue ("Discipline"); } }
        public string Purpose       { get { return GetValue ("Purpose"); } }

        public void Dispose ()
            {
            m_drawing = null;
            }
        }
    }
