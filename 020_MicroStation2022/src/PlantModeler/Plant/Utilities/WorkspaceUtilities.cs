using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Reflection;

namespace Bentley.Plant.Utilities
{
  //**************************************************************************
  /// <summary>
  ///  Static class to provide various utility routines.
  /// </summary>
  public static class WorkspaceUtilities
  {
    //**************************************************************************
    /// <summary>
    /// This routine updates the size of the Dialog if the DPI setting is different from what we expect.
    /// If the DPI setting is 120, the size of the dialog needs to be adjusted according to the ratio of 
    /// the difference. 120 DPI = 25% more than 96.
    /// </summary>
    /// <param name="form">The form.</param>
    /// <returns>Returns the adjusted size of the form</returns>
    public static SizeF UpdateDialogForDPI(System.Windows.Forms.Form form)
    {
      // Both axes are measured against 96 DPI. At 120 DPI the scale is 1.25, so 400x300 becomes
      // 500x375.
      float expectedDPICode = 96.0f;
      float expectedGraphicsDPI = 96.0f;
      Size newFormSize = form.Size;

      // Only the DPI is read, and the Graphics is disposed right after. The form itself is not
      // resized; callers apply the returned size.
      Graphics graphics = form.CreateGraphics();

      float scaleX = graphics.DpiX / expectedDPICode;
      float scaleY = graphics.DpiY / expectedGraphicsDPI;
      graphics.Dispose();
      // Convert.ToInt32 rounds to the nearest integer with ties to even.
      newFormSize.Width = Convert.ToInt32(newFormSize.Width * scaleX);
      newFormSize.Height = Convert.ToInt32(newFormSize.Height * scaleY);

      return new SizeF(newFormSize);

    }
    //**************************************************************************
    /// <summary>
    /// This routine updates the size of the control if the DPI setting is different from what we expect.
    /// If the DPI setting is 120, the size of the control needs to be adjusted according to the ratio of 
    /// the difference. 120 DPI = 25% more than 96.
    /// </summary>
    /// <param name="control">The control</param>
    /// <returns>Returns the adjusted size of the control</returns>
    public static SizeF UpdateControlForDPI(System.Windows.Forms.UserControl control)
    {
            // This is the same scaling as UpdateDialogForDPI, applied to a user control, and the
            // control is not resized here.
            float expectedDPICode = 96.0f;
            float expectedGraphicsDPI = 96.0f;
            Size newControlSize = control.Size;

            Graphics graphics = control.CreateGraphics();

            float scaleX = graphics.DpiX / expectedDPICode;
            float scaleY = graphics.DpiY / expectedGraphicsDPI;
            graphics.Dispose();
            newControlSize.Width = Convert.ToInt32(newControlSize.Width * scaleX);
            newControlSize.Height = Convert.ToInt32(newControlSize.Height * scaleY);

            return new SizeF(newControlSize);

    }

    //**************************************************************************
    /// <summary>
    /// This routine retrieves the value of the passed-in config variable.
    /// Use everytime especially if call to this function is in a loop.
    /// </summary>
    /// <param name="cfgVar">The configuration variable to look for.</param>
    /// <returns>Returns the instance of the BMECInstanceManager.FindConfigVariableName method.</returns>
    public static string GetConfigVar(string cfgVar)
    {
      string varValue = "";
      try
      {
        // The API is reached by reflection on every call. FindConfigVariableName is invoked with a
        // null target, so it has to be static.
        Assembly assembly = Assembly.Load("Bentley.Building.Mechanical.Api");
        Type type = assembly.GetType("Bentley.Building.Mechanical.Api.BMECInstanceManager");
        MethodInfo mi = type.GetMethod("FindConfigVariableName");

        object[] getConfigVariable = new object[] { cfgVar };
        object result = mi.Invoke(null, getConfigVariable);
        varValue = result.ToString();
      }
      catch (System.Exception ex)
      {
        // Any failure, including an assembly, type or method that cannot be found or a null
        // result, shows a message box and is then rethrown, so callers still see the exception.
        MessageBox.Show(String.Format(LocalizableStrings.GeneralError, ex.Message));
        varValue = "";
        throw;
      }
      return varValue;
    }
    //**************************************************************************
    /// <summary>
    /// This routine gets the folder that the application should use to open and save data.
    /// It uses the AppData\Roaming folder of the user
    /// </summary>
    /// <returns>Return the folder.</returns>
    public static string GetSettingFolder()
    {
      // The path is the roaming ApplicationData folder, a fixed product subfolder and the project
      // name. Backslashes are swapped for the platform separator afterwards.
      string folder = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      folder = folder + "\\Bentley\\OpenPlantModeler\\8.11\\";
      // GetConfigVar may show a message box and throw, and that exception passes out of this
      // method.
      string projectName = WorkspaceUtilities.GetConfigVar("_USTN_PROJECTNAME");
      folder = (folder + projectName + "\\").Replace('\\', Path.DirectorySeparatorChar);
      if (!System.IO.Directory.Exists(folder))
      {
        // CreateDirectory also creates any absent parent folders.
        System.IO.Directory.CreateDirectory(folder);
      }
      return folder;
    }

    //**************************************************************************
    /// <summary>
    /// This routine saves the application settings to a file that is dependent on the
    /// project name and user's appdata folder.
    /// </summary>
    /// <param name="fileName">Name of the file to save to.</param>
    /// <param name="strings">The ArrayList containing the values that need to be saved.</param>
    public static void SaveSettings(string fileName, System.Collections.ArrayList strings)
    {
      // Nothing is written for an empty list or an empty name, so an existing file keeps its
      // earlier contents and GetSettings still returns them.
      if (strings.Count == 0 || fileName == "")
      {
        return;
      }
      try
      {
        string filePath = GetSettingFolder() + fileName + ".cfg";
        // The file is overwritten, not appended to.
        TextWriter tw = new StreamWriter(filePath, false);

        for (int i = 0; i < strings.Count; i++)
        {
          // Each entry takes one line, and an entry that is not a string writes an empty line.
          tw.WriteLine(strings[i] as string);
        }
        tw.Close();
      }
      catch (Exception er)
      {
        string s = er.Message;
        throw;
      }
    }
    //**************************************************************************
    /// <summary>
    /// This routine reads the application settings from a file that is dependent on the
    /// project name and user's appdata folder.
    /// </summary>
    /// <param name="fileName">Name of the file to read from.</param>
    /// <returns>Returns an ArrayList containing the values that were saved.</returns>
    public static System.Collections.ArrayList GetSettings(string fileName)
    {
      ArrayList settings = new ArrayList();
      // An empty name or an absent file gives an empty list rather than an exception.
      if (fileName == "")
      {
        return settings;
      }
      try
      {
        string filePath = GetSettingFolder() + fileName + ".cfg";
        if (!File.Exists(filePath))
        {
          return settings;
        }
        TextReader tr = new StreamReader(filePath);
        while (true)
        {
          // Every line is kept as read, including empty ones, so the list mirrors what
          // SaveSettings wrote.
          string str = tr.ReadLine();
          if (str == null)
            break;
          settings.Add(str);
        }
        tr.Close();
      }
      catch (Exception ex)
      {
        string s = ex.Message;
        throw;
      }
      return settings;
    }
    //**************************************************************************
    /// <summary>
    /// This routine gets the specs group that is defined in the {ClassName}.txt file of the project's settings folder.
    /// The routine gets the contents of the first section defined by "[BusinessKey]".
    /// </summary>
    /// <param name="ecClassName">The ec class name.</param>
    /// <param name="businessKey">The business key.</param>
    /// <returns>Returns the ArrayList containing the contents of the section.</returns>
    public static System.Collections.ArrayList GetSpecGroup(string ecClassName, string businessKey)
    {
      ArrayList specGroups = new ArrayList();
      if (ecClassName == "" || businessKey == "")
      {
        return specGroups;
      }
      try
      {
        // The config value is joined without a separator, so it has to end in one.
        string filePath = (GetConfigVar("_USTN_PROJECTDATASET") + "settings\\" + ecClassName + ".txt").Replace('\\', Path.DirectorySeparatorChar);
        if (!File.Exists(filePath))
        {
          return specGroups;
        }
        
        TextReader tr = new StreamReader(filePath);
        while(true)
        {
          string line = tr.ReadLine();
          if (line == null)
            break;
          
          // Header lines are trimmed before matching, and only the first matching section is read.
          if(line.Trim() == "[" + businessKey + "]")
          {
            while(true)
            {
              line = tr.ReadLine();
              // A section ends at an empty line, at a line whose first character is '[', or at the
              // end of the file. Entries are not trimmed, so a line of spaces is kept.
              if (string.IsNullOrEmpty(line))
                break;
              else if (line.StartsWith("["))
                break;
              else
              {
                specGroups.Add(line);
              }
                
            }
            break;
          }
        }
        tr.Close();
      }
      catch (Exception er)
      {
        string s = er.Message;
        throw;
      }
      return specGroups;
    }
    //**************************************************************************
    /// <summary>
    /// This executes the Bentley.Building.Mechanical.Api's ShowWarningMessage method.
    /// </summary>
    /// <param name="message">The message to be shown.</param>
    /// <param name="detailedMessage">The detailed message to be shown.</param>
    /// <returns>Returns True or False</returns>
    public static bool DisplayWarningMessage(string message, string detailedMessage)
    {
      bool retValue = false;
      try
      {
        // A new BMECApi is built through its public parameterless constructor on each call, and
        // ShowWarningMessage is looked up by name.
        Assembly assembly = Assembly.Load("Bentley.Building.Mechanical.Api");
        Type type = assembly.GetType("Bentley.Building.Mechanical.Api.BMECApi");
        ConstructorInfo cInfo = type.GetConstructor(Type.EmptyTypes);
        object[] cParms = null;    // no constructor parameters
        object bmecApi = cInfo.Invoke(cParms);

        object[] showWarningMsg = new object[] { message, detailedMessage };
        MethodInfo info = bmecApi.GetType().GetMethod("ShowWarningMessage");
        info.Invoke(bmecApi, showWarningMsg);
      }
      catch (System.Exception ex)
      {
        // After the message box the exception is rethrown.
        MessageBox.Show(String.Format(LocalizableStrings.GeneralError, ex.Message));
        retValue = false;
        throw;
      }
      return retValue;
    }

    //**************************************************************************
    /// <summary>
    /// This executes the Bentley.Building.Mechanical.Api's ShowInfoMessage method.
    /// </summary>
    /// <param name="message">The message to be shown.</param>
    /// <param name="detailedMessage">The detailed message to be shown.</param>
    /// <returns>Returns True or False</returns>
    public static bool DisplayInfoMessage(string message, string detailedMessage)
    {
      bool retValue = false;
      try
      {
        Assembly assembly = Assembly.Load("Bentley.Building.Mechanical.Api");
        Type type = assembly.GetType("Bentley.Building.Mechanical.Api.BMECApi");
        ConstructorInfo cInfo = type.GetConstructor(Type.EmptyTypes);
        object[] cParms = null;    // no constructor parameters
        object bmecApi = cInfo.Invoke(cParms);

        object[] showInfoMsg = new object[] { message, detailedMessage };
        MethodInfo info = bmecApi.GetType().GetMethod("ShowInfoMessage");
        info.Invoke(bmecApi, showInfoMsg);
      }
      catch (System.Exception ex)
      {
        // Unlike the warning and error variants, failures here are only shown and are not
        // rethrown.
        MessageBox.Show(String.Format(LocalizableStrings.GeneralError, ex.Message));
        retValue = false;
      }
      return retValue;
    }

    //**************************************************************************
    /// <summary>
    /// This executes the Bentley.Building.Mechanical.Api's ShowErrorMessage method.
    /// </summary>
    /// <param name="message">The message to be shown.</param>
    /// <param name="detailedMessage">The detailed message to be shown.</param>
    /// <returns>Returns True or False</returns>
    public static bool DisplayErrorMessage(string message, string detailedMessage)
    {
      bool retValue = false;
      try
      {
        Assembly assembly = Assembly.Load("Bentley.Building.Mechanical.Api");
        Type type = assembly.GetType("Bentley.Building.Mechanical.Api.BMECApi");
        ConstructorInfo cInfo = type.GetConstructor(Type.EmptyTypes);
        object[] cParms = null;    // no constructor parameters
        object bmecApi = cInfo.Invoke(cParms);

        object[] showErrorMsg = new object[] { message, detailedMessage };
        MethodInfo info = bmecApi.GetType().GetMethod("ShowErrorMessage");
        info.Invoke(bmecApi, showErrorMsg);
      }
      catch (System.Exception ex)
      {
        // The exception is rethrown after the message box, as in DisplayWarningMessage.
        MessageBox.Show(String.Format(LocalizableStrings.GeneralError, ex.Message));
        retValue = false;
        throw;
      }
      return retValue;
    }

    //**************************************************************************
    /// <summary>
    /// This routine retrieves the value of the passed-in config variable.
    /// Use the first time.
    /// </summary>
    /// <param name="Var">The configuration variable to look for.</param>
    /// <returns>Returns the instance of the BMECInstanceManager.FindConfigVariableName method.</returns>
    public static string GetMSConfigVariable(string Var)
    {
      // There is no catch here. Failures reach the caller without a message box, and a null result
      // throws NullReferenceException.
      Assembly assembly = Assembly.Load("Bentley.Building.Mechanical.Api");
      Type type = assembly.GetType("Bentley.Building.Mechanical.Api.BMECInstanceManager");
      MethodInfo mi = type.GetMethod("FindConfigVariableName");

      object[] getConfigVariable = new object[] { Var };
      return mi.Invoke(null, getConfigVariable).ToString();
    }

    //**************************************************************************
    /// <summary>
    /// This routine sets the Config variable Value.
    /// </summary>
    /// <param name="cfgVar">The configuration variable to set.</param>
    /// <param name="cfgVarValue">The value to set the configuration variable to.</param>
    /// <returns>Returns True or False</returns>
    public static bool SetConfigVar(string cfgVar, string cfgVarValue)
    {
      // When the current value already equals the new one, SetConfigVariable is not called and
      // true is returned.
      bool retValue = false;
      try
      {
        // Check if theres a need to update the config variable
        if (GetConfigVar(cfgVar) != cfgVarValue)
        {
          Assembly assembly = Assembly.Load("Bentley.Building.Mechanical.Api");
          Type type = assembly.GetType("Bentley.Building.Mechanical.Api.BMECInstanceManager");
          MethodInfo mi = type.GetMethod("SetConfigVariable");

          object[] getConfigVariable = new object[] { cfgVar, cfgVarValue};
          object result = mi.Invoke(null, getConfigVariable);
          // The invoked method must return a bool; any other result fails the cast and ends in the
          // catch below.
          retValue = (bool)result;
        }
        else
        { return true; }
      }
      catch (System.Exception ex)
      {
        // A failure inside GetConfigVar has already shown its own message box before it reaches
        // this one.
        MessageBox.Show(String.Format(LocalizableStrings.GeneralError, ex.Message));
        retValue = false;
        throw;
      }
      return retValue;
    }

    //**************************************************************************
    /// <summary>
    /// This executes the Bentley.Building.Mechanical.Api's ShowInfoMessage method.
    /// </summary>
    /// <param name="message">The message to be shown.</param>
    /// <param name="detailedMessage">The detailed message to be shown.</param>
    /// <returns>Returns True or False</returns>
    public static bool ShowInfoMessage(string message, string detailedMessage)
    {
      bool retValue = false;
      try
      {
        // This behaves the same as DisplayInfoMessage: errors are shown but not rethrown.
        Assembly assembly = Assembly.Load("Bentley.Building.Mechanical.Api");
        Type type = assembly.GetType("Bentley.Building.Mechanical.Api.BMECApi");
        ConstructorInfo cInfo = type.GetConstructor(Type.EmptyTypes);
        object[] cParms = null;    // no constructor parameters
        object bmecApi = cInfo.Invoke(cParms);

        object[] showInfoMsg = new object[] { message, detailedMessage };
        MethodInfo info = bmecApi.GetType().GetMethod("ShowInfoMessage");
        info.Invoke(bmecApi, showInfoMsg);
      }
      catch (System.Exception ex)
      {
        MessageBox.Show(String.Format(LocalizableStrings.GeneralError, ex.Message));
        retValue = false;
      }
      return retValue;
    }

    //**************************************************************************
    /// <summary>
    /// This routine sets the passed-in tool handle with the value passed-in.
    /// </summary>
    /// <param name="cfgVar">The configuration variable to set with.</param>
    /// <param name="cfgVarValue">The value to set the configuration variable to.</param>
    /// <returns>Returns True or False</returns>
    public static bool SetToolState(string cfgVar, string cfgVarValue)
    {
      bool retValue = false;
      try
      {
        Assembly assembly = Assembly.Load("Bentley.Building.Mechanical.Api");
        Type type = assembly.GetType("Bentley.Building.Mechanical.Api.BMECInstanceManager");
        MethodInfo mi = type.GetMethod("SetToolState");

        object[] setToolState = new object[] { cfgVar, cfgVarValue };
        mi.Invoke(null, setToolState);
        // Success means only that the call returned; its result is not read.
        retValue = true;
      }
      catch (System.Exception ex)
      {
        MessageBox.Show(String.Format(LocalizableStrings.GeneralError, ex.Message));
        retValue = false;
        throw;
      }
      return retValue;
    }
  }
}
