using System;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Validator of 2D/3D reference models, created on demand by BMECApi.ModelValidatorFor2D3D.
    /// </summary>
    public class RefModelValidatorFor2D3D
    {
    }
}
