/*
 * Turns the public instance properties declared directly on a given type into LightweightProperty
 * entries of a LightweightClass for the property pane. FillProperties reflects over the type and
 * keeps only properties that carry a non-hidden ECPanePropertyAttribute. For each one it builds a
 * reflection-backed property wired to the read-only and is-null delegates given to the
 * constructor. The four private Set methods then resolve category, sort priority, extended type
 * and IgnoreZ, letting a matching ReflectedPropertyOverrides entry, looked up by PropertyInfo,
 * take precedence over the attribute value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;

using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Instance;
using Bentley.MicroStation;

namespace Bentley.Properties.Model
    {
    /// <summary>
    /// Class that creates a LightweightClass from a type.
    /// </summary>
    class ReflectedTypeHelper
        {
        #region Data
        Type m_type;
        /// <summary>
        /// Keyed by PropertyInfo objects from a reflection call using the same binding flags as
        /// FillProperties; may be null, in which case every setting comes from the attribute.
        /// </summary>
        Dictionary<PropertyInfo, ReflectedPropertyOverrides> m_overrides;
        ReadOnlyDelegate m_readonlydelegate;
        IsNullDelegate m_isNullDelegate;
        #endregion Data

        #region Constructors
        public ReflectedTypeHelper(Type styleType, Dictionary<PropertyInfo, ReflectedPropertyOverrides> overrides, ReadOnlyDelegate readonlydelegate, IsNullDelegate isNullDelegate)
            {
            m_type = styleType;
            m_overrides = overrides;
            m_readonlydelegate = readonlydelegate;
            m_isNullDelegate = isNullDelegate;
            }
        #endregion Constructors

        #region ECPANE interface to quick access
        private void SetCategory(ref LightweightProperty property, ECPanePropertyAttribute attr, ReflectedPropertyOverrides pOverride)
            {
            // A missing table, a missing entry, or an entry with no category assigned all use the
            // attribute's category.
            if (null == m_overrides || null == pOverride)
                {
                ECPropertyPane.SetCategory(property, attr.Category);
                return;
                }
            if (pOverride.IsStandardCategory)
                {
                ECPropertyPane.SetCategory(property, attr.Category);
                return;
                }
            ECPropertyPane.SetCategory(property, pOverride.Catergory);
            }

        private void SetSortPriority(ref LightweightProperty property, ECPanePropertyAttribute attr, ReflectedPropertyOverrides pOverride)
            {
            // The override wins only if its SortPriority setter was called; for example, an
            // override that only sets a category still yields attr.SortPriority.
            if (null == pOverride)
                {
                ECPropertyPane.SetPriority(property, attr.SortPriority);
                return;
                }
            if (pOverride.IsSortPrioritySet)
                {
                ECPropertyPane.SetPriority(property, pOverride.SortPriority);
                return;
                }
            ECPropertyPane.SetPriority(property, attr.SortPriority);
            }

        private void SetExtendedType(ref LightweightProperty property, ECPanePropertyAttribute attr, ReflectedPropertyOverrides pOverride)
            {
            // An extended type is applied only when one is available: the override's if assigned,
            // otherwise the attribute's if it is not None. With no override and an attribute of
            // None, nothing is set and the property keeps its default type.
            if (null == pOverride && ECPropertyPane.PropertyExtendedType.None != attr.ExtendedType )
                {
                ECPropertyPane.SetExtendedType(property, attr.ExtendedType);
                return;
                }
            if (null == pOverride)
                {
                return;
                }
            if (pOverride.IsStandardType)
                {
                if (ECPropertyPane.PropertyExtendedType.None != attr.ExtendedType)
                    {
                    ECPropertyPane.SetExtendedType( property, attr.ExtendedType );
                    }
                return;
                }
            ECPropertyPane.SetExtendedType(property, pOverride.ExtendedType);
            }

        private void SetIgnoreZ(ref LightweightProperty property, ECPanePropertyAttribute attr, ReflectedPropertyOverrides pOverride)
            {
            // IgnoreZ can only be switched on: it is applied if the override sets it to true or
            // the attribute requests it, so an override of false does not clear an attribute's
            // true.
            if (null == pOverride && attr.IgnoreZ)
                {
                ECPropertyPane.SetIgnoreZ(property);
                return;
                }
            if (null != pOverride && pOverride.IsIgnoreZSet && pOverride.IgnoreZ)
                {
                ECPropertyPane.SetIgnoreZ(property);
                return;
                }
            if (attr.IgnoreZ)
                {
                ECPropertyPane.SetIgnoreZ(property);
                }
            }

        #endregion ECPANE interface to quick access

        #region Converting reflected type into an readonly LightWeightClass
        /// <summary>
        /// Build the light weight class from the reflected type and provided override list.
        /// </summary>
        /// <param name="classIn">Class to add properties to.</param>
        public void FillProperties(LightweightClass classIn)
            {
            // extracting the type information from the style and not the element.
            PropertyInfo[] pis = m_type.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);

            // add each property even if it is a sub property
            foreach (PropertyInfo pi in pis)
                {
                // if this property should be shown in the PropertyPane, add it to the list
                object[] atts = pi.GetCustomAttributes(typeof(ECPanePropertyAttribute), false);

                // Only the first ECPanePropertyAttribute found is used; properties with none are
                // skipped below.
                ECPanePropertyAttribute attr = null;
                foreach (object att in atts)
                    {
                    attr = att as ECPanePropertyAttribute;
                    if (null != attr)
                        break;
                    }

                // only add the property if it is not hidden.
                if (null != attr && !attr.Hidden)
                    {
                    // The second argument is true only when the attribute's extended type is
                    // Double.
                    LightweightReflectionType type = new LightweightReflectionType(pi, ECPropertyPane.PropertyExtendedType.Double == attr.ExtendedType);
                    // Every generated property shares the same two delegates passed to the
                    // constructor.
                    type.IsReadOnlyDelegate = m_readonlydelegate;
                    type.IsNullDelegate = m_isNullDelegate;

                    LightweightProperty property = new LightweightProperty(pi.Name, type, pi);
                    property.DisplayLabel = PropertyManager.GetLocalizedString(pi.Name);
                    // A property without a setter is marked read-only up front, whatever the
                    // delegates report.
                    property.IsReadOnly = pi.CanWrite ? false : true;
                    
                    ReflectedPropertyOverrides pOverride = null;
                    // With no override table, pOverride stays null and each Set method falls back
                    // to the attribute.
                    if (null != m_overrides)
                        m_overrides.TryGetValue(pi, out pOverride);
                    SetCategory(ref property, attr, pOverride);
                    SetSortPriority(ref property, attr, pOverride);
                    SetExtendedType(ref property, attr, pOverride);
                    SetIgnoreZ(ref property, attr, pOverride);

                    // These ten names are exactly the properties whose values
                    // TextStyleReadOnlyDelegate reads to decide whether other properties are
                    // read-only (for example, Italics gates SlantAngle), so they are marked as
                    // requiring a reload when changed.
                    switch ( pi.Name )
                        {
                        case "Font":
                        case "Italics":
                        case "ColorFlag":
                        case "Fractions":
                        case "Vertical":
                        case "Underline":
                        case "Underlinestyleflag":
                        case "Overline":
                        case "Overlinestyleflag":
                        case "Backgroundstyleflag":
                            ECPropertyPane.SetRequiresReload( property );
                            break;
                        }
                    classIn.Add(property);
                    }
                }
            }
        #endregion Converting reflected type into an readonly LightWeightClass

        }
    }
