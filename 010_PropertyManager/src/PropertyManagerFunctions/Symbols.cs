/*
 * Makes property-enabler values available as expression symbols and can describe them as XML.
 * PublishSymbols asks the shared PropertyManager for instance lists of the active model, the
 * master file and the first selected element with its file and model. When the context object is
 * an element, it also fetches that element with its file and model. Each list is added to the
 * context under a fixed set name. The model references and file objects it picks up are kept in
 * fields; SymbolUsageComplete releases the model handles and clears the fields, so a call to it
 * belongs after each PublishSymbols. DocumentSymbols walks the active and selection sources and
 * writes one Symbol element per distinct primitive property in each set.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

using Bentley.Units;

using Bentley.Geometry;
using Bentley.MicroStation.InteropServices;

using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.UI;

using Bentley.ECObjects.Expressions;

using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.Properties
{
    /// <summary>
    /// Provide symbols that reflect the values of properties returned by property enablers
    /// </summary>
    public class SymbolProvider : IECSymbolProvider
    {
        //--- private members
        ModelReference  m_modelReference;
        /// <summary>
        /// Each model-reference field holds a reference taken in PublishSymbols until
        /// SymbolUsageComplete releases its model handle.
        /// </summary>
        ModelReference  m_elementModelReference;
        ModelReference  m_selectedElementModelReference;
        /// <summary>
        /// The file-object fields are only set to null by SymbolUsageComplete; nothing is released
        /// for them.
        /// </summary>
        Bentley.Internal.MicroStation.DgnFileObject   m_dgnFileObj;
        Bentley.Internal.MicroStation.DgnFileObject   m_elementDgnFileObj;
        Bentley.Internal.MicroStation.DgnFileObject   m_selectedElementDgnFileObj;

        //--- Constructors
        public SymbolProvider ()
        {
            // Starting every field at null lets SymbolUsageComplete skip sets that were never
            // published.
            m_modelReference                = null;
            m_elementModelReference         = null;
            m_selectedElementModelReference = null;
            
            m_dgnFileObj                    = null;
            m_elementDgnFileObj             = null;
            m_selectedElementDgnFileObj     = null;
        }
        
        /// <summary>
        /// Builds the key from the set name and access string, for example ActiveModel.Name, and
        /// searches the list linearly. A match returns true; otherwise the key is recorded and
        /// false is returned, so only the first call for a key reports it as new.
        /// </summary>
        private bool HasPropertyBeenProcessed (IECPropertyValue propertyValue, string setName, List<string> processedProperties)
        {
            string propertyName = (setName + "." + propertyValue.AccessString);

            foreach (string existingName in processedProperties)
            {
                if (existingName.Equals (propertyName))
                {
                    return true;
                }
            }

            processedProperties.Add (propertyName);
            return false;
        }
        
        /// <summary>
        /// Writes nothing for a key already seen in this set; otherwise writes one Symbol element
        /// with Set, Name, Returns and Description children.
        /// </summary>
        public  void DocumentProperty (XmlTextWriter writer, IECPropertyValue propertyValue, string setName, List<string> processedProperties)
        {
            /* Checks if property has already been processed - we see duplicates because of how
             * we have to iterate through the instances*/
            if (HasPropertyBeenProcessed (propertyValue, setName, processedProperties))
                return;

            IECProperty propertyType = propertyValue.Property;

            // Callers only reach here with values that are neither arrays nor structs, so the type
            // is expected to be primitive. Its full CLR type name, such as System.String, goes
            // into Returns.
            IECPrimitiveType primType = propertyValue.Type as IECPrimitiveType;
            Type clrType = primType.NativeCLRType;

            writer.WriteStartElement ("Symbol");
            writer.WriteElementString ("Set", setName);
            writer.WriteElementString ("Name", propertyValue.AccessString);
            writer.WriteElementString ("Returns", clrType.ToString ());
            
            // A null or empty description falls back to the display label, so a Description
            // element is written every time.
            if (null != propertyType.Description && 0 < propertyType.Description.Length)
            {
                writer.WriteElementString("Description", propertyType.Description);
            }
            else
            {
                writer.WriteElementString("Description", propertyType.DisplayLabel);
            }

            writer.WriteEndElement ();
        }

        private void GetPropertyListFromEnumerator (XmlTextWriter writer, string enabler, string setName, IEnumerator enumerator, List<string> processedProperties)
        {
            while (enumerator.MoveNext ())
            {
                IECPropertyValue propertyValue = enumerator.Current as IECPropertyValue;

                if (null != propertyValue)
                {
                    // For an array only the first member is examined. An empty array or a null
                    // first member documents nothing; otherwise that member is documented, or
                    // recursed into when it is itself a struct or array.
                    if (propertyValue.IsArray)
                    {
                        IEnumerator childEnumerator = propertyValue.ContainedValues.GetEnumerator (true);

                        if (childEnumerator.MoveNext ())
                        {
                            IECPropertyValue memberProp = (IECPropertyValue) childEnumerator.Current;

                            if (! (memberProp.IsNull))
                            {
                                if (memberProp.IsStruct || memberProp.IsArray)
                                {
                                    GetPropertyListFromEnumerator (writer, enabler, setName, memberProp.ContainedValues.GetEnumerator (true), processedProperties);
                                }
                                else
                                {
                                    DocumentProperty (writer, memberProp, setName, processedProperties);
                                }
                            }
                        }
                    }
                    else if (propertyValue.IsStruct)
                    {
                        GetPropertyListFromEnumerator (writer, enabler, setName, propertyValue.ContainedValues.GetEnumerator (true), processedProperties);
                    }
                    else
                    {
                        // Null primitive values are skipped, so a property appears only when the
                        // source has a value for it.
                        if (! (propertyValue.IsNull))
                        {
                            DocumentProperty (writer, propertyValue, setName, processedProperties);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One processed list is shared across every instance in the list, so a property reported
        /// by several instances of the same set is written once; each call starts a fresh list.
        /// </summary>
        private void DocumentPropertyList (ECInstanceList instanceList, XmlTextWriter writer, string setName)
        {
            List<string> processedProperties = new List<string> ();

            foreach (IECInstance instance in instanceList)
            {
                IECNamedValueContainer container = instance;
                GetPropertyListFromEnumerator (writer, instance.Enabler.Name, setName, container.GetEnumerator (true), processedProperties);
            }
        }

        private void DocumentActiveModelSymbols (XmlTextWriter writer)
        {
            // Get model for active design file
            Assembly executingAssembly = Assembly.GetExecutingAssembly ();

            // The active model's handle is released once its properties have been documented.
            ModelReference modelReference = ModelReference.Active;
            
            ECInstanceList instanceList = PropertyManager.Instance.GetObjectProperties (modelReference);

            DocumentPropertyList (instanceList, writer, "ActiveModel");
            
            modelReference.ModelHandle.ReleaseModel ();
        }

        private void DocumentActiveFileSymbols (XmlTextWriter writer)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly ();
            
            // The master file object is documented under ActiveFile; no handle is released for it.
            ECInstanceList instanceList = PropertyManager.Instance.GetObjectProperties (Bentley.Internal.MicroStation.DgnFileObject.GetMasterFile ());
            
            DocumentPropertyList (instanceList, writer, "ActiveFile");
        }

        private void DocumentElementSymbols (XmlTextWriter writer)
        {
            // Only the first element of the selection is used; with nothing selected, the three
            // Selected sets are left out.
            SelectionSet sSet = new SelectionSet ();

            if (sSet.MoveNext ())
            {
                Element elem = sSet.Current;

                if (null != elem)
                {
                    ECInstanceList instanceList = PropertyManager.Instance.GetElementProperties (elem, ECPropertyPane.PropertyCategory.All, true);
                    
                    DocumentPropertyList (instanceList, writer, "SelectedElement");
                    
                    // This one model reference feeds both SelectedFile and SelectedModel, and its
                    // handle is released after both sets are written.
                    ModelReference selectedElementModelReference = elem.GetModelReference ();

                    instanceList = PropertyManager.Instance.GetObjectProperties(new Bentley.Internal.MicroStation.DgnFileObject(selectedElementModelReference));
                    
                    DocumentPropertyList(instanceList, writer, "SelectedFile");

                    instanceList = PropertyManager.Instance.GetObjectProperties (selectedElementModelReference);
                    
                    DocumentPropertyList (instanceList, writer, "SelectedModel");
                    
                    selectedElementModelReference.ModelHandle.ReleaseModel();
                }
            }
        }
        #region IECExpressionSymbols Members

        public virtual string Name 
        {
            get
            {
                return "Bentley.PropertyManager";
            }
        }

        public virtual void DocumentSymbols(XmlTextWriter writer)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly ();

            writer.WriteStartElement ("SymbolProvider");
            // The name attribute is the executing assembly's file name, without its directory.
            writer.WriteAttributeString ("name", Path.GetFileName (executingAssembly.Location));

            // Sets are written in the order ActiveFile, ActiveModel, then the selection sets.
            DocumentActiveFileSymbols (writer);
            DocumentActiveModelSymbols (writer);
            DocumentElementSymbols (writer);

            writer.WriteEndElement ();
        }

        public virtual void PublishSymbols(ref ECContext context, object contextObject, System.Collections.Specialized.StringCollection requiredSymbolSets)
        {
            // A null requiredSymbolSets publishes every set; otherwise only the sets whose names
            // it contains are published.
            if (null == requiredSymbolSets || requiredSymbolSets.Contains ("ActiveModel"))
            {
                m_modelReference = ModelReference.Active;

                ECInstanceList instanceList = PropertyManager.Instance.GetObjectProperties (m_modelReference);

                InstanceListSymbol activeModelSymbol = new InstanceListSymbol ("ActiveModel", instanceList);
                context.AddSymbol (activeModelSymbol);
            }

            if (null == requiredSymbolSets || requiredSymbolSets.Contains ("ActiveFile"))
            {
                m_dgnFileObj = Bentley.Internal.MicroStation.DgnFileObject.GetMasterFile ();
                
                ECInstanceList instanceList = PropertyManager.Instance.GetObjectProperties (m_dgnFileObj);
                
                InstanceListSymbol activeModelSymbol = new InstanceListSymbol ("ActiveFile", instanceList);
                context.AddSymbol (activeModelSymbol);
            }

            // SelectedFile and SelectedModel are published only inside this block, so they need
            // SelectedElement (or all sets) to be requested and an element to be selected.
            if (null == requiredSymbolSets || requiredSymbolSets.Contains("SelectedElement"))
            {
                SelectionSet selectionSet = new SelectionSet ();
                
                if (selectionSet.MoveNext ())
                {
                    Element selectedElement = selectionSet.Current;
            
                    if (null != selectedElement)
                    {
                        ECInstanceList instanceList = PropertyManager.Instance.GetElementProperties (selectedElement, ECPropertyPane.PropertyCategory.All, true);

                        InstanceListSymbol selectedElementSymbol = new InstanceListSymbol ("SelectedElement", instanceList);
                        context.AddSymbol (selectedElementSymbol);

                        // GetModelReference is called twice here, once for the file object and
                        // once for the stored model reference that SymbolUsageComplete later
                        // releases.
                        m_selectedElementDgnFileObj = new Bentley.Internal.MicroStation.DgnFileObject (selectedElement.GetModelReference ());
                                                
                        instanceList = PropertyManager.Instance.GetObjectProperties (m_selectedElementDgnFileObj);
                        
                        InstanceListSymbol selectedFileSymbol = new InstanceListSymbol ("SelectedFile", instanceList);
                        context.AddSymbol (selectedFileSymbol);

                        m_selectedElementModelReference = selectedElement.GetModelReference ();
                        
                        instanceList = PropertyManager.Instance.GetObjectProperties (m_selectedElementModelReference);
                        
                        InstanceListSymbol selectedModelSymbol = new InstanceListSymbol ("SelectedModel", instanceList);
                        context.AddSymbol (selectedModelSymbol);
                    }
                }
            }
            
            // The Element, ElementFile and ElementModel sets need an element as the context
            // object; a null or non-element object ends publishing here.
            if (null == contextObject)
                return;

            Element element = contextObject as Element;

            if (null == element)
                return;

            if (null == requiredSymbolSets || requiredSymbolSets.Contains("Element"))
            {
                ECInstanceList instanceList = PropertyManager.Instance.GetElementProperties (element, ECPropertyPane.PropertyCategory.All, true);

                InstanceListSymbol elementSymbol = new InstanceListSymbol ("Element", instanceList);
                context.AddSymbol (elementSymbol);
            }

            if (null == requiredSymbolSets || requiredSymbolSets.Contains("ElementFile"))
            {
                m_elementDgnFileObj = new Bentley.Internal.MicroStation.DgnFileObject (element.GetModelReference ());

                ECInstanceList instanceList = PropertyManager.Instance.GetObjectProperties (m_elementDgnFileObj);

                InstanceListSymbol elementFileSymbol = new InstanceListSymbol ("ElementFile", instanceList);
                context.AddSymbol (elementFileSymbol);
            }
            
            if (null == requiredSymbolSets || requiredSymbolSets.Contains("ElementModel"))
            {
                m_elementModelReference = element.GetModelReference ();
                
                ECInstanceList instanceList = PropertyManager.Instance.GetObjectProperties (m_elementModelReference);

                InstanceListSymbol elementModelSymbol = new InstanceListSymbol ("ElementModel", instanceList);
                context.AddSymbol (elementModelSymbol);
            }
            
        }

        /// <summary>
        /// Releases the model handle of each stored model reference, then sets the handle and the
        /// field to null; the file-object fields are only set to null. Fields that are already null
        /// are skipped, so a second call does nothing.
        /// </summary>
        public virtual void SymbolUsageComplete(System.Collections.Specialized.StringCollection contextStrings)
        {
            if (null != m_modelReference)
            {
                m_modelReference.ModelHandle.ReleaseModel();
                m_modelReference.ModelHandle = null;
                m_modelReference = null;
            }

            if (null != m_elementModelReference)
            {
                m_elementModelReference.ModelHandle.ReleaseModel();
                m_elementModelReference.ModelHandle = null;
                m_elementModelReference = null;
            }

            if (null != m_selectedElementModelReference)
            {
                m_selectedElementModelReference.ModelHandle.ReleaseModel();
                m_selectedElementModelReference.ModelHandle = null;
                m_selectedElementModelReference = null;
            }

            if (null != m_dgnFileObj)
            {
                m_dgnFileObj = null;
            }

            if (null != m_elementDgnFileObj)
            {
                m_elementDgnFileObj = null;
            }

            if (null != m_selectedElementDgnFileObj)
            {
                m_selectedElementDgnFileObj = null;
            }
        }

        #endregion
        
    }
}
