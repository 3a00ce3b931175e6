/*
 * Drops the match tool's source and target and empties its property collection without discarding
 * it.
 */
using System;

namespace Bentley.Building.Mechanical.Api
{
    public partial class BMECInstanceMatchTool
    {
        private void ReleaseResources()
        {
            _source = null;
            _target = null;
            if (null != _properties)
                _properties.Clear();
        }
    }
}
