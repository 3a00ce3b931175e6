using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Bentley.ECObjects.Instance;
using Bentley.EC.AbstractUI;
using Bentley.EC.Controls;
using Bentley.EC.Persistence;
using Bentley.EC.Presentation.Navigation;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem;
using Bentley.DesignExplorer;
using Bentley.Exceptions;
using Bentley.Collections;

namespace Bentley.ECUISupport.DesignExplorerAdapter
{
    /// <summary>
    /// This is a concrete class derived from TreeSupplier that supports a specific tree type.
    /// </summary>
    [ECExtension]
    public class DEATreeSupplier : TreeSupplier
    {
        // Fields
        private List<DEATreeDefinition> m_defaultTrees;
        /// <summary>
        /// Name returns this value and it is not localized, so changing it changes how this
        /// supplier is identified.
        /// </summary>
        private static string TREE_TYPE_NAME = "DesignExplorerAdapter";

        // Methods
        /// <summary>
        /// Determines if the specified provider has a DesignExplorer used with a DEATreeDefinition in the DEA
        /// </summary>
        /// <returns>true if the provider is in the list of existing trees.  false if not.</returns>
        private bool IsProviderInList(IProvider provider)
        {
            // A null provider throws. A null or empty tree list, disposed trees and trees without
            // a connection all count as no match.
            if (null == provider)
            { throw ThrowingPolicy.Apply(new ArgumentNullException("provider")); }

            if ((null == m_defaultTrees) || (0 >= m_defaultTrees.Count))
            { return false; }

            foreach (DEATreeDefinition tree in m_defaultTrees)
            {
                if ((!tree.IsDisposed) && (null != tree.Connection))
                {
                    RepositoryConnection connection = tree.Connection;

                    // The provider is looked up in the connection's ExtendedData under its
                    // repository location. It is compared by reference, and the cast throws if the
                    // stored value is not an IProvider.
                    string location = connection.RepositoryIdentifier.Location;
                    IProvider existingProvider = (IProvider)connection.ExtendedData[location];
                    if (provider == existingProvider)
                    { return true; }
                }
            }
            return false;
        }

        private static IExtendedParameters GetExtendedParameters()
        {
            IExtendedParameters extendedParameters = ExtendedParameters.Create();
            // Fresh parameters carry a ProviderFilter naming the adapter's navigation and
            // repository provider IDs.
            ProviderFilter providerFilter = new ProviderFilter(true, new string[] { AdapterConstants.NAVIGATION_PROVIDER_ID, AdapterConstants.REPOSITORY_PROVIDER_ID });
            NamedValueAccessor<ProviderFilter, ProviderFilter>.SetIn(extendedParameters, providerFilter);
            return extendedParameters;
        }

        /// <summary>
        /// <para>
        /// Gets the name of the fixed tree Supplier (derived from an ECPlugin).
        /// This should not be localized.
        /// </para>
        /// </summary>
        public override string Name
        { get { return TREE_TYPE_NAME; } }

        /// <summary>
        /// <para>True if this mechanism can create tree definitions, false if not.</para>
        /// </summary>
        public override bool SupportsTreeCreation
        { get { return false; } }

        /// <summary>
        /// <para>Creates a new tree definition which can then be customized using the associated option control(s).</para>
        /// </summary>
        /// <param name="session">ECSession used when creating the tree definition.</param>
        public override TreeDefinition CreateTreeDefinition(ECSession session)
        {
            // not supported
            return null;
        }

        /// <summary>
        /// <para>Constructs a new tree definition which was previously saved.</para>
        /// </summary>
        /// <param name="session">ECSession used when creating the tree definition.</param>
        /// <param name="instance">The instance from the settings.</param>
        public override TreeDefinition LoadTreeDefinition(ECSession session, IECInstance instance)
        {
            // not supported
            return null;
        }
    }
}
