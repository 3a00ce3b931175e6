/*
 * Holds one joint definition: its name, a table of properties to match, a fastener list, whether
 * it is spec-driven, and the script assembly, class and namespace names. All fields are public,
 * and the constructors only copy their arguments.
 */
namespace Bentley.Plant.Utilities
{
  public class JointInfo
  {
    public bool isDefault;
    public string Name = "";
    public System.Collections.Hashtable MatchProperty
      = new System.Collections.Hashtable();
    public System.Collections.ArrayList Fasteners = new System.Collections.ArrayList();
    public bool IsSpecDriven = true;
    public string ScriptAssemblyName = "";
    public string ScriptClassName = "";
    public string ScriptNamespace = "";

    public JointInfo()
    {
    }

    /// <summary>
    /// This form clears the three script fields to empty strings, and isDefault keeps its default
    /// of false in both constructors.
    /// </summary>
    public JointInfo(string name,
      System.Collections.Hashtable matchProperty,
      System.Collections.ArrayList fasteners,
      bool isSpecDriven)
    {
      Name = name;
      // The caller's Hashtable and ArrayList are stored by reference, so later changes through
      // either reference show in both.
      MatchProperty = matchProperty;
      Fasteners = fasteners;
      IsSpecDriven = isSpecDriven;
      ScriptAssemblyName = "";
      ScriptClassName = "";
      ScriptNamespace = "";
    }

    public JointInfo(string name,
      System.Collections.Hashtable matchProperty,
      System.Collections.ArrayList fasteners,
      bool isSpecDriven,
      string scriptAssemblyName,
      string scriptClassName,
      string scriptNamespace)
    {
      Name = name;
      MatchProperty = matchProperty;
      Fasteners = fasteners;
      IsSpecDriven = isSpecDriven;
      ScriptAssemblyName = scriptAssemblyName;
      ScriptClassName = scriptClassName;
      ScriptNamespace = scriptNamespace;
    }
  }
}
