using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
{
	public partial class BaseUIExtender
	{
		/// <summary>
		/// Gives a new customize entry (a node that holds no children) an empty instance of the UI class.
		/// </summary>
		public virtual void CreateNewInstanceData (ECXDataTreeNode newTemplateInstance)
		{
			if (!newTemplateInstance.AllowChildren)
			{
				IECInstance instance;
				if (null != (instance = ((ECClass)m_schema.GetClass (ClassName)).CreateInstance ()))
					newTemplateInstance.ECInstanceList.Add (instance);
			}
		}
	}
}
