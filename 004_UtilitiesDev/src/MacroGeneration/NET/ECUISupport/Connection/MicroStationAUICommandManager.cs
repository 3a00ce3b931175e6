/*
 * Builds a single shared "Commands on element" command list and keeps its check marks, enabled
 * states and selection arguments in step with six static toggle flags. The constructor of
 * MSAUICommandManagerExtension fills the list from feature-permission checks. The static methods
 * then refresh it in place: UpdateCommandItems syncs the flags and attaches the current display
 * items, EnableCommandItems switches the toggles as a group, and ClearDisplayItem detaches the
 * selection. ToolBarProvider reuses the same list as its only toolbar, so the extension must be
 * constructed first, or the toolbar slot holds null.
 */
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Windows.Forms;

using BentleyM = Bentley.MicroStation;
using Bentley.ECSystem;
using Bentley.EC.Controls;
using Bentley.EC.AbstractUI;
using Bentley.ECObjects;
using Bentley.Collections;

namespace Bentley.ECUISupport
{
  public class MSAUICommandManagerExtension : IAUICommandManagerExtension
  {
    /// <summary>
    /// Static toggle states shared by every instance and by ToolBarProvider; they are only read
    /// into the menu when UpdateCommandItems runs.
    /// </summary>
    private static bool  s_doTransparent = false;
    private static bool  s_doHighlight   = false;
    private static bool  s_doZoom        = false;
    private static bool  s_doDynamicZoom = false;
    private static bool  s_doIsolate     = false;
    private static bool  s_doSelect      = false;

    /// <summary>
    /// Stays null when no feature is allowed, which turns every static method below into a no-op.
    /// </summary>
    private static AUICommandItemList m_instanceContextMenu = null;

    internal static void UpdateCommandItems (IEnumerable<AUIDisplayItem> displayItems, bool isGrid)
    {
      if (null != m_instanceContextMenu)
      {
        foreach (AUICommandItem theItem in m_instanceContextMenu)
        {
          if ("TransparentElements" == theItem.CommandId)
          {
            // A non-3D view forces transparency off and greys the item out, so the stored flag
            // cannot stay on while it would have no effect.
            bool isView3D = MicrostationCommands.IsView3D ();

            if (!isView3D) s_doTransparent = false;

            theItem.Checked = s_doTransparent;
            theItem.Enabled = isView3D;
          }

          if ("HighlightElement" == theItem.CommandId)
            theItem.Checked = s_doHighlight;

          if ("ZoomElement" == theItem.CommandId)
            theItem.Checked = s_doZoom;

          if ("DynamicZoomElement" == theItem.CommandId)
          {
            theItem.Checked = s_doDynamicZoom;
            // Dynamic zoom can only be toggled while plain zoom is on, e.g. Zoom=false leaves it
            // disabled even if DynamicZoom is true.
            theItem.Enabled = s_doZoom;
          }

          if ("IsolateElement" == theItem.CommandId)
            theItem.Checked = s_doIsolate;

          if ("SelectElement" == theItem.CommandId)
            theItem.Checked = s_doSelect;

          // A null displayItems keeps whatever selection each item already carries; a non-null
          // one, even an empty list, replaces it.
          if (null != displayItems)
          {
            // Removing before adding leaves each item holding only the latest selection under
            // "displayItem".
            theItem.CommandArgs.Remove ("displayItem");
            theItem.CommandArgs.Add ("displayItem", new SelectArguments (displayItems, isGrid));
          }
        }
      }
    }

    internal static void EnableCommandItems (bool state)
    {
      if (null != m_instanceContextMenu)
      {
        foreach (AUICommandItem theItem in m_instanceContextMenu)
        {
          // The ZoomHighlightIsolateOptions entry is not in this set, so it stays enabled whatever
          // state is passed.
          if (   "TransparentElements"  == theItem.CommandId
              || "HighlightElement"     == theItem.CommandId
              || "ZoomElement"          == theItem.CommandId
              || "DynamicZoomElement"   == theItem.CommandId
              || "IsolateElement"       == theItem.CommandId
              || "SelectElement"        == theItem.CommandId)
            theItem.Enabled = state;
        }
      }
    }

    /// <summary>
    /// The image is stored under its own id; if no image is found, the parameters are returned
    /// empty rather than null.
    /// </summary>
    internal static IExtendedParameters GetParametersWithImage (string imageId)
    {
      IExtendedParameters theParameters = ExtendedParameters.Create();
      System.Drawing.Image theImage = MicrostationCommands.GetImage (imageId);
      if (null != theImage)
        theParameters.Add (imageId, theImage);
      return theParameters;
    }

    /// <summary>
    /// The setters only change the flag; the menu's check marks change on the next
    /// UpdateCommandItems call.
    /// </summary>
    public static bool Transparent
    {
      get { return s_doTransparent; }
      set { s_doTransparent = value; }
    }

    public static bool Highlight
    {
      get { return s_doHighlight; }
      set { s_doHighlight = value; }
    }

    public static bool Zoom
    {
      get { return s_doZoom; }
      set { s_doZoom = value; }
    }

    public static bool DynamicZoom
    {
      get { return s_doDynamicZoom; }
      set { s_doDynamicZoom = value; }
    }

    public static bool Isolate
    {
      get { return s_doIsolate; }
      set { s_doIsolate = value; }
    }

    public static bool Select
    {
      get { return s_doSelect; }
      set { s_doSelect = value; }
    }

    public static AUICommandItemList CommandItems
    {
      get { return m_instanceContextMenu; }
    }

    /// <summary>
    /// Each construction rebuilds and replaces the shared list, and a ToolBarProvider built earlier
    /// keeps the list it captured.
    /// </summary>
    public MSAUICommandManagerExtension ()
    {
      bool boHighlight;
      bool boZoom;
      bool boIsolate;
      bool boSelect;
      bool boTransparent = PowerPlatform.FeatureAspects.IsAllowed (ECUISupportFeatures.Trans);
      boIsolate = PowerPlatform.FeatureAspects.IsAllowed (ECUISupportFeatures.WindowIsolate);
      boHighlight = PowerPlatform.FeatureAspects.IsAllowed (ECUISupportFeatures.Highlight);
      boZoom = PowerPlatform.FeatureAspects.IsAllowed (ECUISupportFeatures.Zoom);
      boSelect = PowerPlatform.FeatureAspects.IsAllowed (ECUISupportFeatures.SelectECInstances);

      // With all five features denied, no menu exists, not even the display-options entry.
      if (!boTransparent && !boIsolate && !boZoom && !boHighlight && !boSelect)
        m_instanceContextMenu = null;
      else
      {
        m_instanceContextMenu = new AUICommandItemList ("NavigationContextMenu", "Commands on element");

        if (boTransparent)
          m_instanceContextMenu.Add (new AUICommandItem ("TransparentElements", GetParametersWithImage ("Transparency"), ECUISupportResourceManager.GetLocalizedString (Constants.LSID_ECUISupportCommandTransparentLabel), ECUISupportResourceManager.GetLocalizedString (Constants.LSID_ECUISupportCommandTransparentDetails), "Transparency", false, true, true));
        if (boHighlight)
          m_instanceContextMenu.Add (new AUICommandItem ("HighlightElement", GetParametersWithImage ("ECHighlight"), ECUISupportResourceManager.GetLocalizedString (Constants.LSID_ECUISupportCommandHighlightLabel), ECUISupportResourceManager.GetLocalizedString (Constants.LSID_ECUISupportCommandHighlightDetails), "ECHighlight", false, true, true));
        if (boZoom)
          m_instanceContextMenu.Add (new AUICommandItem ("ZoomElement", GetParametersWithImage ("ECFit"), ECUISupportResourceManager.GetLocalizedString (Constants.LSID_ECUISupportCommandZoomLabel), ECUISupportResourceManager.GetLocalizedString (Constants.LSID_ECUISupportCommandZoomDetails), "ECFit", false, true, true));
        if (boIsolate)
          m_instanceContextMenu.Add (new AUICommandItem ("IsolateElement", GetParametersWithImage ("ECIsolate"), ECUISupportResourceManager.GetLocalizedString (Constants.LSID_ECUISupportCommandIsolateLabel), ECUISupportResourceManager.GetLocalizedString (Constants.LSID_ECUISupportCommandIsolateDetails), "ECIsolate", false, true, true));
        if (boSelect)
          m_instanceContextMenu.Add (new AUICommandItem ("SelectElement", GetParametersWithImage ("ElementSelection"), ECUISupportResourceManager.GetLocalizedString (Constants.LSID_ECUISupportCommandSelectLabel), ECUISupportResourceManager.GetLocalizedString (Constants.LSID_ECUISupportCommandSelectDetails), "ElementSelection", false, true, true));

        // Added whenever at least one feature is allowed, so it is always the last entry in the
        // list.
        m_instanceContextMenu.Add (new AUICommandItem ("ZoomHighlightIsolateOptions", GetParametersWithImage ("DisplaySettings"), ECUISupportResourceManager.GetLocalizedString (Constants.LSID_ECUISupportCommandDisplayOptionsLabel), ECUISupportResourceManager.GetLocalizedString (Constants.LSID_ECUISupportCommandDisplayOptionsDetails), "DisplaySettings", false, true, true));
      }
    }

    /// <summary>
    /// Returns null for every session, display item and context; the shared list is exposed through
    /// CommandItems instead.
    /// </summary>
    public virtual AUICommandItemList GetCommandItems (
        Bentley.ECSystem.Session.ECSession session,
        AUIDisplayItem displayItem,
        IExtendedParameters context
      )
    {
      return null;
    }

    public static void Update (IEnumerator<AUIDisplayItem> displayItems)
    {
      if (null != m_instanceContextMenu)
      {
        // A null enumerator refreshes flags and enabled states without touching the attached
        // selection.
        if (null == displayItems)
          UpdateCommandItems (null, false);
        else
        {
          IList<AUIDisplayItem> itemList = new List<AUIDisplayItem>();

          // Resetting first makes the copy start from the first item even if the caller has
          // already advanced the enumerator; an empty sequence yields an empty list.
          displayItems.Reset ();
          if (displayItems.MoveNext())
          {
            do
            {
              itemList.Add (displayItems.Current);
            }
            while (displayItems.MoveNext());
          }

          UpdateCommandItems (itemList, false);
        }
      }
    }

    /// <summary>
    /// Detaches the selection added by UpdateCommandItems while leaving flags and enabled states as
    /// they are.
    /// </summary>
    public static void ClearDisplayItem ()
    {
      if (null != m_instanceContextMenu)
      {
        foreach (AUICommandItem theItem in m_instanceContextMenu)
        {
          if (null != theItem.CommandArgs && theItem.CommandArgs.ContainsKey("displayItem"))
            theItem.CommandArgs.Remove ("displayItem");
        }
      }
    }
  }

  public class ToolBarProvider : IECToolBarProvider
  {
    /// <summary>
    /// A one-slot array holding the shared context-menu list.
    /// </summary>
    private AUICommandItemList[] m_instanceToolBar;

    public ToolBarProvider ()
                          : base ()
    {
      // Reads the static list once here, so a null menu at this moment stays null in the toolbar.
      m_instanceToolBar = new AUICommandItemList[1];

      // Use this context menu, filled in MSAUICommandManagerExtension's constructor, as the toolbar
      m_instanceToolBar[0] = MSAUICommandManagerExtension.CommandItems;
    }

    public virtual AUICommandItemList[] GetToolBars (
        Bentley.ECSystem.Session.ECSession session,
        IExtendedParameters extendedParameters
      )
    {
      // When command execution is not allowed, no toolbar is offered and the menu is not
      // refreshed.
      if (!MicrostationCommands.IsCommandsExecutionAllowed())
        return null;

      // Passing null syncs check and enabled states, e.g. transparency off in a 2D view, and keeps
      // the attached selection.
      MSAUICommandManagerExtension.UpdateCommandItems (null, false);

      // The toolbar is returned only for a supported first filter connection; otherwise null.
      if (ElementLocatorManager.IsSupportedConnection (Module1.GetFirstFilterConnection (extendedParameters), extendedParameters))
        return m_instanceToolBar;

      return null;
    }
  }
}
