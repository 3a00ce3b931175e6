/*
 * Finds native element handles for a UI display item or an EC instance by asking every registered
 * ElementLocator extension in turn. ElementLocator is the abstract contract each extension
 * implements. ElementLocatorManager is a static-only facade: it checks arguments, fetches the
 * shared implementations from ExtensionDirectory on every call, and stops at the first locator
 * that accepts the connection or item or returns a non-null list. Because the first answer wins,
 * the order of the array returned by the directory decides which locator answers when several
 * could. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using Bentley.ECUISupport;
using Bentley.ECSystem.Repository;
using Bentley.Exceptions;
using Bentley.ECSystem.Extensibility;
using Bentley.Collections;
using Bentley.EC.AbstractUI;
using Bentley.Logging;

namespace Bentley.ECUISupport
{
    /// <summary>
    /// Base contract for one element lookup strategy. The manager calls IsSupportedConnection and
    /// IsSupportedDisplayItem separately from GetElement, so an implementation cannot rely on a
    /// support check having run before GetElement is called.
    /// </summary>
    public abstract class ElementLocator
    {
        public abstract bool IsSupportedConnection(RepositoryConnection connection, IExtendedParameters extendedParameters);
        public abstract bool IsSupportedDisplayItem(RepositoryConnection connection, AUIDisplayItem displayItem, IExtendedParameters extendedParameters);
        public abstract IList<IntPtr> GetElement(RepositoryConnection connection, AUIDisplayItem displayItem, IExtendedParameters extendedParameters);
        /// <summary>
        /// The instance overload returns null by default, which the manager reads as "not handled"
        /// before it moves on to the next locator. Override it to take part in instance lookups.
        /// </summary>
        public virtual IList<IntPtr> GetElement(RepositoryConnection connection, Bentley.ECObjects.Instance.IECInstance ecInstance, IExtendedParameters extendedParameters)
        {
            return null;
        }    
    }

    public sealed class ElementLocatorManager
    {
        /// <summary>
        /// The private constructor leaves only the static members usable.
        /// </summary>
        private ElementLocatorManager()
        {
        }

        /// <summary>
        /// Method : IsSupportedConnection
        /// Description : Verifies whether the connection is supported or not. 
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="extendedParameters"></param>
        /// <returns></returns>
        public static bool IsSupportedConnection(RepositoryConnection connection, IExtendedParameters extendedParameters)
        {
            if (null == connection)
                throw ThrowingPolicy.Apply(new ArgumentNullException(@"connection"));

            // Implementations are fetched fresh on every call. With none registered, the loop body
            // never runs and the method returns false.
            ElementLocator[] elementLocators = (ElementLocator[])ExtensionDirectory.GetSharedImplementationsOf(typeof(ElementLocator));
            for (int i = 0; i < elementLocators.Length; ++i)
            {
                // The first locator that answers true ends the loop, and later locators are not
                // asked. extendedParameters is passed through unchecked and may be null.
                if (elementLocators[i].IsSupportedConnection(connection, extendedParameters))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Method : IsSupportedDisplayItem
        /// Description : Verifies whether the DisplayItem is supported or not. 
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="displayItem"></param>
        /// <param name="extendedParameters"></param>
        /// <returns></returns>
        public static bool IsSupportedDisplayItem(RepositoryConnection connection, AUIDisplayItem displayItem, IExtendedParameters extendedParameters)
        {
            if (null == connection)
                throw ThrowingPolicy.Apply(new ArgumentNullException(@"connection"));

            if (null == displayItem)
                throw ThrowingPolicy.Apply(new ArgumentNullException(@"displayItem"));

            ElementLocator[] elementLocators = (ElementLocator[])ExtensionDirectory.GetSharedImplementationsOf(typeof(ElementLocator));
            for (int i = 0; i < elementLocators.Length; ++i)
            {
                if (elementLocators[i].IsSupportedDisplayItem(connection, displayItem, extendedParameters))
                    return true;
            }
            return false;
        }

        public static IList<IntPtr> GetElement(RepositoryConnection connection, Bentley.ECObjects.Instance.IECInstance ecInstance, IExtendedParameters extendedParameters)
        {
            if (null == connection)
                throw ThrowingPolicy.Apply(new ArgumentNullException(@"connection"));

            if (null == ecInstance)
                throw ThrowingPolicy.Apply(new ArgumentNullException(@"ecInstance"));
            ElementLocator[] elementLocators = (ElementLocator[])ExtensionDirectory.GetSharedImplementationsOf(typeof(ElementLocator));
            for (int i = 0; i < elementLocators.Length; ++i)
            {
                // A null result means this locator does not handle the instance. Any non-null
                // list, even an empty one, ends the search: with locators A, B and C, where A
                // returns null and B returns an empty list, the empty list is returned and C is
                // never called.
                IList<IntPtr> elements= elementLocators[i].GetElement(connection, ecInstance, extendedParameters);
                if(null !=elements)
                    return elements;
            }

            return null;
        }

        /// <summary>
        /// Method : GetElement
        /// Description : Get corresponding elements for the selected DisplayItem
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="displayItem"></param>
        /// <param name="extendedParameters"></param>
        /// <returns></returns>
        public static IList<IntPtr> GetElement(RepositoryConnection connection, AUIDisplayItem displayItem, IExtendedParameters extendedParameters)
        {
            if (null == connection)
                throw ThrowingPolicy.Apply(new ArgumentNullException(@"connection"));

            if (null == displayItem)
                throw ThrowingPolicy.Apply(new ArgumentNullException(@"displayItem"));

            // Checking the severity first keeps the key lookup and string concatenation from
            // running when INFO logging is off.
            if (ECUISupportLogger.Log.isSeverityEnabled(SEVERITY.INFO))
            {
                string displayItemkey;
                // A display item without a key is logged with placeholder text instead of failing
                // on ToString.
                if (null == displayItem.Key)
                    displayItemkey = @"Unknown item";
                else
                    displayItemkey = displayItem.Key.ToString();
                ECUISupportLogger.Log.info(@"ElementLocatorManager::GetElement: Getting elements for the item: " + displayItemkey);
            }

            ElementLocator[] elementLocators = (ElementLocator[])ExtensionDirectory.GetSharedImplementationsOf(typeof(ElementLocator));
            for (int i = 0; i < elementLocators.Length; ++i)
            {
                // Same first-non-null rule as the instance overload. Null comes back only when
                // every locator returned null or none is registered.
                IList<IntPtr> elements = elementLocators[i].GetElement(connection, displayItem, extendedParameters);
                if (null != elements)
                    return elements;
            }
            return null;
        }
    }
}
