/*
 * Offers a fixed list of four projection choices for the Project Mapping property, each a
 * localized label paired with its numeric code.
 */
using System.ComponentModel.Design;
using Bentley.UI;
using Bentley.Interop;
using Bentley.MicroStation;

using Bentley.Internal;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Expressions;
using Bentley.ECObjects.UI;

namespace Bentley.Properties
    {
    /// <summary>
    /// Formatter for the "Project Mapping" type. 
    /// </summary>
    internal class ProjectionMappingTypeConverter : SimpleListConverterFormatter
        {
        /// <summary>
        /// Codes stored as each entry's value; numbering starts at 3, so 0 to 2 are never offered
        /// by this list.
        /// </summary>
        private const int DirectionalDrapeProjection = 3;
        private const int CubicProjection = 4;
        private const int SphericalProjection = 5;
        private const int CylindricalProjection = 6;

        /// <summary>
        /// Ignores both arguments and returns the same four entries every time, whatever the
        /// selection.
        /// </summary>
        protected override ECStandardValueMemberArray GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            ECStandardValueMemberArray standardValueMembers = new ECStandardValueMemberArray();
            // Entries appear in the order added: DirectionalDrape, Cubic, Spherical, Cylindrical.
            standardValueMembers.Add(new ECStandardValueMember(PropertyManager.GetLocalizedString("DirectionalDrape"), DirectionalDrapeProjection));
            standardValueMembers.Add(new ECStandardValueMember(PropertyManager.GetLocalizedString("Cubic"), CubicProjection));
            standardValueMembers.Add(new ECStandardValueMember(PropertyManager.GetLocalizedString("Spherical"), SphericalProjection));
            standardValueMembers.Add(new ECStandardValueMember(PropertyManager.GetLocalizedString("Cylindrical"), CylindricalProjection));
            return standardValueMembers;

            }
        }// end ProjectionMappingTypeConverter
    }//end Bentley.Properties
