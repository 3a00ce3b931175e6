using System;
using System.Collections.Generic;

using Bentley.Collections;
using Bentley.Ustn.Element;
using Bentley.ECSystem.Session;
using Bentley.ECSystem.Repository;
using Bentley.EC.AbstractUI;
using Bentley.ECSystem;
using Bentley.EC.Controls;
using Bentley.EC.Presentation.Navigation;
using Bentley.Exceptions;

namespace Bentley.ECUISupport
{
    /// <summary>
    /// Class to hide the Delete-Command for graphical items.
    /// </summary>
    class MSAUIDeleteCommandExtension : ECBrowserCommandManagerExtension
    {
        /// <summary>
        /// Helper function to determine if any graphical items are specified - based on resolving of selection-nodes. If any selection-node is using or resolving to graphics -> true is returned.
        /// </summary>
        /// <param name="context">The context provided - contains the ECRepositoryConnection.</param>
        /// <param name="displayItems">The list of items.</param>
        /// <returns>True of any of the items relates to graphics.</returns>
        static private unsafe bool AreDisplayItemsGraphical(IExtendedParameters context, IEnumerable<AUIDisplayItem> displayItems)
        {
            // Null items, or a context without a repository connection, count as not graphical.
            if (null == displayItems) 
                return false;
            RepositoryConnection connection = context.GetRepositoryConnection();
            if (null == connection)
                return false;

            // Fresh settings with related child elements turned off, so only the elements of the
            // items themselves are checked.
            DisplaySettingsData data = new DisplaySettingsData();
            data.AddRelatedChildElements = false;
            IExtendedParameters extendedParameters = ExtendedParameters.Create();
            extendedParameters.Add(DisplaySettingsData.ExtendedParametersKey, data);

            // The using block releases every collected handle, including on the early return once
            // a graphical element is found.
            using (DisposableElemHandleCollection list = new DisposableElemHandleCollection())
            {
                foreach (AUIDisplayItem displayItem in displayItems)
                {
                    IList<IntPtr> localList = ElementLocatorManager.GetElement(connection, displayItem, extendedParameters);
                    if (null != localList && localList.Count > 0)
                    {
                        // Handles go into the disposable list before they are inspected, so they
                        // are released whatever the result.
                        list.AddRange(localList);
                        foreach (IntPtr ptr in localList)
                        {
                            // Zero pointers and elements that cannot be resolved are skipped
                            // instead of being counted as graphical.
                            if (IntPtr.Zero == ptr) continue;
                            ElemHandle* h = (ElemHandle*)ptr.ToPointer();
                            if (null == h)
                                continue;
                            msElementUnion* u = MDLCrappyInteropBitsAndPieces.GetMsElementFromElemHandle(h);
                            if (null == u)
                                continue;
                            // Tests bit 4096 of the 16-bit word at byte offset 2 of the element
                            // data. The first element with that bit set decides the result for the
                            // whole set.
                            if (0 != (*(ushort*)((byte*)u + 2) & 4096))
                                return true;
                        }                        
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the commands for the selected items.
        /// </summary>
        /// <param name="session">The ECSession.</param>
        /// <param name="selectionControl">The selection control.</param>
        /// <param name="context">The context.</param>
        /// <returns>The commands, without the delete-command if the items are graphical - or null.</returns>
        override public AUICommandItemList GetCommandItems(ECSession session, IAUISelectionControl selectionControl, IExtendedParameters context)
        {
            if (null != session && null != selectionControl)
            {
                try
                {
                    if (null == context) return null;
                    // ShowDeleteCommand is turned off only for this call. The finally block sets
                    // it back to true even if the base call throws.
                    if (AreDisplayItemsGraphical(context, selectionControl.SelectedDisplayItems))
                        base.ShowDeleteCommand = false;
                    return base.GetCommandItems(session, selectionControl, context);
                }
                catch (Exception e)
                {
                    // Exceptions go through the handling policy. If the policy does not rethrow,
                    // the method returns null.
                    HandlingPolicy.Apply(e);
                }
                finally
                {
                    base.ShowDeleteCommand = true;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the commands for this item.
        /// </summary>
        /// <param name="session">The ECSession.</param>
        /// <param name="displayItem">The displayItem.</param>
        /// <param name="context">The context.</param>
        /// <returns>The commands, without the delete-command if the item is graphical - or null.</returns>
        override public AUICommandItemList GetCommandItems(ECSession session, AUIDisplayItem displayItem, IExtendedParameters context)
        {
            if (null != session && null != displayItem)
            {
                try
                {
                    if (null == context) return null;
                    // Wraps the single item in a list so the same graphics check can be used.
                    List<AUIDisplayItem> list = new List<AUIDisplayItem>();
                    list.Add(displayItem);
                    if (AreDisplayItemsGraphical(context, list))
                        base.ShowDeleteCommand = false;
                    return base.GetCommandItems(session, displayItem, context);
                }
                catch (Exception e)
                {
                    HandlingPolicy.Apply(e);
                }
                finally
                {
                    base.ShowDeleteCommand = true;
                }
            }
            return null;
        }
    }
}
