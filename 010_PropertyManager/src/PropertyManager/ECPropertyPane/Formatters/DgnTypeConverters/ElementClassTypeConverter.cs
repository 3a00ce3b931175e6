/*
 * Builds the list of Element Type choices shown for a property, offering only the classes that
 * suit every selected element. GetStandardValueMemberArray walks the values behind the property
 * descriptor and reads the class of each underlying element. For each element it clears the flags
 * of the classes that do not fit. It then adds a localized label, paired with its class code, for
 * each flag still set.
 */
using System;
using System.Collections;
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
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.Properties
    {
    /// <summary>
    /// Formatter for the "Element Type" property.
    /// </summary>
    internal class ElementClassTypeConverter : SimpleListConverterFormatter
        {
        /// <summary>
        /// Class codes compared against Element.ElementClass and stored as the value of each list
        /// entry; a value outside 0 to 6 falls to the switch's default case.
        /// </summary>
        private const int PrimaryElementClass = 0;
        private const int PatternComponentElementClass = 1;
        private const int ConstructionElementClass = 2;
        private const int DimensionElementClass = 3;
        private const int PrimaryRuleElementClass = 4;
        private const int LinearPatternedElementClass = 5;
        private const int ConstructionRuleElementClass = 6;

        /// <summary>
        /// Flags only ever go from true to false, so the result is the intersection of what each
        /// element allows: Primary (0) plus Construction (2) elements leave both choices, while
        /// Primary plus Dimension (3) leaves an empty list.
        /// </summary>
        protected override ECStandardValueMemberArray GetStandardValueMemberArray (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            // All seven start allowed, so if no value refers to an Element (for example an empty
            // descriptor), every class is offered.
            bool canBePrimary = true;
            bool canBePattern = true;
            bool canBeConstruction = true;
            bool canBeDimension = true;
            bool canBePrimaryRule = true;
            bool canBeLinearPatterned = true;
            bool canBeConstructionRule = true;

            ECStandardValueMemberArray standardValueMembers = new ECStandardValueMemberArray();
            
            // The descriptor may hold several values, one per selected instance, and each is
            // checked in turn.
            IEnumerator eenu = propertyDescriptor.GetEnumerator();
            
            while (eenu.MoveNext())
                {
                if (eenu.Current is IECPropertyValue)
                    {
                    IECPropertyValue propertyValue = (IECPropertyValue)eenu.Current;
                    // Values whose instance is not backed by an Element are skipped and leave the
                    // flags unchanged.
                    if (propertyValue.Instance.ReferenceObject is Element)
                        {
                        Element element = (Element)propertyValue.Instance.ReferenceObject;
                        switch (element.ElementClass)
                            {
                            // Primary and Construction elements may switch between those two
                            // classes, so only the other five flags are cleared.
                            case PrimaryElementClass:
                            case ConstructionElementClass:
                                canBePattern = false;
                                canBeDimension = false;
                                canBePrimaryRule = false;
                                canBeLinearPatterned = false;
                                canBeConstructionRule = false;
                                break;
                            // Each remaining class allows only itself, so these cases clear the
                            // other six flags.
                            case PatternComponentElementClass:
                                canBePrimary = false;
                                canBeConstruction = false;
                                canBeDimension = false;
                                canBePrimaryRule = false;
                                canBeLinearPatterned = false;
                                canBeConstructionRule = false;
                                break;
                            case DimensionElementClass:
                                canBePrimary = false;
                                canBePattern = false;
                                canBeConstruction = false;
                                canBePrimaryRule = false;
                                canBeLinearPatterned = false;
                                canBeConstructionRule = false;
                                break;
                            case PrimaryRuleElementClass:
                                canBePrimary = false;
                                canBePattern = false;
                                canBeConstruction = false;
                                canBeDimension = false;
                                canBeLinearPatterned = false;
                                canBeConstructionRule = false;
                                break;
                            case LinearPatternedElementClass:
                                canBePrimary = false;
                                canBePattern = false;
                                canBeConstruction = false;
                                canBeDimension = false;
                                canBePrimaryRule = false;
                                canBeConstructionRule = false;
                                break;
                            case ConstructionRuleElementClass:
                                canBePrimary = false;
                                canBePattern = false;
                                canBeConstruction = false;
                                canBeDimension = false;
                                canBePrimaryRule = false;
                                canBeLinearPatterned = false;
                                break;
                            // An unrecognized class code clears every flag, so the list comes back
                            // empty.
                            default:
                                canBePrimary = false;
                                canBePattern = false;
                                canBeConstruction = false;
                                canBeDimension = false;
                                canBePrimaryRule = false;
                                canBeLinearPatterned = false;
                                canBeConstructionRule = false;
                                break;
                            }
                        }
                    }
                }

            // Entries are added in display order, not by code, so Construction (2) is listed
            // before PatternComponent (1).
            if (canBePrimary)
                standardValueMembers.Add(new ECStandardValueMember(PropertyManager.GetLocalizedString("Primary"), PrimaryElementClass));

            if (canBeConstruction)
                standardValueMembers.Add(new ECStandardValueMember(PropertyManager.GetLocalizedString("Construction"), ConstructionElementClass));
            
            if (canBePattern)
                standardValueMembers.Add(new ECStandardValueMember(PropertyManager.GetLocalizedString("PatternComponent"), PatternComponentElementClass));
            
            if (canBeDimension)
                standardValueMembers.Add(new ECStandardValueMember(PropertyManager.GetLocalizedString("Dimension"), DimensionElementClass));
                       
            if (canBePrimaryRule)
                standardValueMembers.Add(new ECStandardValueMember(PropertyManager.GetLocalizedString("PrimaryRule"), PrimaryRuleElementClass));

            if (canBeLinearPatterned)
                standardValueMembers.Add(new ECStandardValueMember(PropertyManager.GetLocalizedString("LinearPatterned"), LinearPatternedElementClass));

            if (canBeConstructionRule)
                standardValueMembers.Add(new ECStandardValueMember(PropertyManager.GetLocalizedString("ConstructionRule"), ConstructionRuleElementClass));
            
            // Returns a new array on each call, holding zero to seven entries.
            return standardValueMembers;
            }
        }// end ElementClassTypeConverter
    }//end Bentley.Properties
