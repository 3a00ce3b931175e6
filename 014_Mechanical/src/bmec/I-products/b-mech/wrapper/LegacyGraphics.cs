using System;
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Cache of legacy graphics by id (BMECApi.GraphicsCache); a BMECObject removes its entry when it is freed.
    /// </summary>
    public class LegacyGraphics : IDisposable
    {
        Dictionary<uint, object> _graphics = new Dictionary<uint, object>();

        public void Remove(uint id)
        {
            _graphics.Remove(id);
        }

        public void Dispose()
        {
            _graphics.Clear();
        }
    }
}
