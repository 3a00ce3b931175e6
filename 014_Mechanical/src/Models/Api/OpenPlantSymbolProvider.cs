using Bentley.ECObjects.Instance;
namespace Bentley.Building.Mechanical.Api
{
  /// <summary>
  /// OPSymbols symbol provider
  /// </summary>
  public class OpenPlantSymbolProvider : Bentley.ECObjects.Expressions.IECSymbolProvider
  {
    /// <summary>
    /// Holds the one provider registered by AddOpenPlantSymbolProvider, so that registration
    /// happens only once.
    /// </summary>
    private static OpenPlantSymbolProvider m_instance = null;

    private string m_providerName;
    private string m_displayLabel;

    public OpenPlantSymbolProvider(string name, string displayLabel)
    {
      m_providerName = name;
      m_displayLabel = displayLabel;
    }

    /// <summary>
    /// Name "OP" is the identifier expressions use to reach this provider. Only the display label
    /// is localized.
    /// </summary>
    public OpenPlantSymbolProvider()
    {
      m_providerName = "OP";
      m_displayLabel = OPMCommon.Localized.GetString("OpenPlant");
    }

    public string DisplayLabel
    {
      get { return m_displayLabel; }
    }

    /// <summary>
    /// Publishes whatever the context object supports, whatever requiredSymbolSets contains.
    /// Unsupported context objects publish nothing.
    /// </summary>
    public virtual void PublishSymbols(ref Bentley.ECObjects.Expressions.ECContext context, object contextObject, System.Collections.Specialized.StringCollection requiredSymbolSets)
    {
      // find the component being expressed
      Bentley.Building.Mechanical.Api.BMECObject bmecComponent = null;
      Bentley.ECObjects.Instance.IECInstance instance = null;

      // try to convert into a BMEC based component
      try
      {
        bmecComponent = contextObject as Bentley.Building.Mechanical.Api.BMECObject;
      }
      catch (System.Exception ex)
      {
        System.Diagnostics.Debug.WriteLine(ex.Message);
        System.Diagnostics.Debug.WriteLine(ex.StackTrace);

        // not a BMEC based component, so convert to instance
        try
        {
          instance = contextObject as Bentley.ECObjects.Instance.IECInstance;
        }
        catch (System.Exception ex2)
        {
          System.Diagnostics.Debug.WriteLine(ex2.Message);
          System.Diagnostics.Debug.WriteLine(ex2.StackTrace);
        }
      }

      if (null != bmecComponent)
      {
        // publish bmec component in question
        Bentley.ECObjects.Instance.ECInstanceList componentGroup = new Bentley.ECObjects.Instance.ECInstanceList();
        componentGroup.Add(bmecComponent.Instance);
        Bentley.ECObjects.Expressions.InstanceListSymbol componentSymbol = new Bentley.ECObjects.Expressions.InstanceListSymbol("OPITEM", componentGroup);
        context.AddSymbol(componentSymbol);

        // now collect the NetworkSystem associated with this pipeline
        Bentley.ECObjects.Instance.IECInstance pipelineInstance = null;
        // The pipeline is resolved in this order: NetworkSystem first, then a lookup by
        // LINENUMBER. A null or empty line number skips the lookup.
        if (null == bmecComponent.NetworkSystem)
        {
          Bentley.ECObjects.Instance.IECPropertyValue linenumberPropVal = bmecComponent.Instance.FindPropertyValue("LINENUMBER", false, false, false);
          if (null != linenumberPropVal && false == linenumberPropVal.IsNull && false == string.IsNullOrEmpty(linenumberPropVal.StringValue))
          {
            Bentley.ECObjects.Instance.IECInstance p = Bentley.Building.Mechanical.Api.BMECApi.Instance.GetPipelineInstance(linenumberPropVal.StringValue);

            if (null != p)
              pipelineInstance = p;
          }
        }
        else
        {
          pipelineInstance = bmecComponent.NetworkSystem;
        }

        if (null != pipelineInstance)
        {
          // A fresh list is used so the pipeline is not added to the list already given to OPITEM.
          componentGroup = new Bentley.ECObjects.Instance.ECInstanceList();

          // NetworkSystem seems to be returning an instance with only property values and no relationshipinstances.
          // therefore we need to getall to get the relationships for the assembly.
          if (null == pipelineInstance.GetRelationshipInstances() || 0 == pipelineInstance.GetRelationshipInstances().Count)
          {
            pipelineInstance = Bentley.Building.Mechanical.Api.BMECApi.Instance.FindAllInformationOnInstance(pipelineInstance);
          }

          componentGroup.Add(pipelineInstance);

          Bentley.ECObjects.Expressions.InstanceListSymbol networkSystemSymbol = new Bentley.ECObjects.Expressions.InstanceListSymbol("PIPELINE", componentGroup);
          context.AddSymbol(networkSystemSymbol);
        }
        else
        {
          // try context instance
          if (null != Bentley.Building.Mechanical.Api.BMECApi.Instance.GetActivePipeline())
          {
            Bentley.ECObjects.Instance.ECInstanceList networkSystemGroup = new Bentley.ECObjects.Instance.ECInstanceList();
            networkSystemGroup.Add(Bentley.Building.Mechanical.Api.BMECApi.Instance.GetActivePipeline());
            Bentley.ECObjects.Expressions.InstanceListSymbol networkSystemSymbol = new Bentley.ECObjects.Expressions.InstanceListSymbol("PIPELINE", networkSystemGroup);
            context.AddSymbol(networkSystemSymbol);
          }
        }
      }
      else if (null != instance)
      {
        // publish instance
        Bentley.ECObjects.Instance.ECInstanceList componentGroup = new Bentley.ECObjects.Instance.ECInstanceList();
        componentGroup.Add(instance);
        Bentley.ECObjects.Expressions.InstanceListSymbol componentSymbol = new Bentley.ECObjects.Expressions.InstanceListSymbol("OPITEM", componentGroup);
        context.AddSymbol(componentSymbol);
      }
      else
      {
        // may have been a fenced selected ECInstanceListSET 
        instance = contextObject as Bentley.ECObjects.Instance.IECInstance;

        if (null != instance)
        {
          Bentley.ECObjects.Instance.ECInstanceList groupList = new Bentley.ECObjects.Instance.ECInstanceList();
          groupList.Add(instance);
          Bentley.ECObjects.Expressions.InstanceListSymbol symbol = new Bentley.ECObjects.Expressions.InstanceListSymbol("OPITEM", groupList);
          context.AddSymbol(symbol);
        }
      }
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    /// <param name="requiredSymbolSets">Not used.</param>
    public virtual void SymbolUsageComplete(System.Collections.Specialized.StringCollection requiredSymbolSets)
    {
    }

    /// <summary>
    /// Gets the identifying name for this symbol provider.
    /// </summary>
    public virtual string Name { get { return m_providerName; } }

    /// <summary>
    /// Format documentation about this symbol provider and write it out to the XML
    /// text writer provided.
    /// </summary>
    /// <param name="xwriter">Xml TextWriter used to write out the documentation.</param>
    public virtual void DocumentSymbols(System.Xml.XmlTextWriter xwriter)
    {
    }

    /// <summary>
    /// Only the first call creates and registers a provider; later calls do nothing. Providers
    /// built with a custom name are never registered here.
    /// </summary>
    public static void AddOpenPlantSymbolProvider()
    {
      if (null == m_instance)
      {
        m_instance = new OpenPlantSymbolProvider();
        Bentley.Internal.MicroStation.NamedExpressionManager.ExpressionEvaluator.SymbolManager.AddSymbolsProvider(m_instance);
      }
    }
  }
}
