// Module1.GetFirstFilterConnection, built apart from Module1.cs (left out of the build: native glue); its body is
// Module1.cs's. ToolBarProvider calls it (as the decompiler's short name "gl").
internal partial class Module1
{
	/// <summary>
	/// Returns the first connection in the filter's criteria. Returns null when extendedParameters
	/// holds no RepositoryConnectionFilter or the criteria are empty.
	/// </summary>
	internal static Bentley.ECSystem.Repository.RepositoryConnection GetFirstFilterConnection(Bentley.Collections.IExtendedParameters extendedParameters)
	{
		System.Collections.Generic.IEnumerator<Bentley.ECSystem.Repository.RepositoryConnection> filterCriteriaEnumerator ;
		Bentley.ECSystem.RepositoryConnectionFilter connectionFilter;
		Bentley.ECSystem.Repository.RepositoryConnection connection = null;
		connectionFilter = null;
		Bentley.Collections.NamedValueAccessor<Bentley.ECSystem.RepositoryConnectionFilter, Bentley.ECSystem.RepositoryConnectionFilter>.TryGetFrom(extendedParameters, out connectionFilter);
		if (null == (object) connectionFilter)
		{
			return null;
		}
		filterCriteriaEnumerator = ((System.Collections.Generic.IEnumerable<Bentley.ECSystem.Repository.RepositoryConnection>) connectionFilter.Criteria).GetEnumerator();
		try
		{
			if (filterCriteriaEnumerator.MoveNext())
			{
				connection = filterCriteriaEnumerator.Current;
			}
		}
		finally
		{
			// The enumerator is disposed even when MoveNext or Current throws.
			if (filterCriteriaEnumerator != null)
			{
				filterCriteriaEnumerator.Dispose();
			}
		}
		return connection;
	}
}
