using Bentley.Internal.MicroStation.Elements;

namespace ObneVik
    {
    /*======================================================================+
    |   Class ECFieldElement
    |   An element a field depends on (its target element, or the element
    |   holding its design link), with the expression that picks the target
    |   inside it (e.g. the path of a link).
    +======================================================================*/
    public class ECFieldElement
        {
        private ECField m_field;
        private Element m_element;
        private string  m_expressionString;

        public ECFieldElement (ECField field, Element element, string expressionString)
            {
            m_field = field;
            m_element = element;
            m_expressionString = expressionString;
            }

        public string ExpressionString
            {
            get { return m_expressionString; }
            }

        public long ElementID
            {
            get { return null == m_element ? 0 : m_element.ElementID; }
            }

        public Element GetManagedElement ()
            {
            return m_element;
            }
        }
    }
