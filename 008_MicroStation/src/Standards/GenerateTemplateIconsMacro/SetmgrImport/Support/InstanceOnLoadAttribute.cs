/*
 * Defines a marker attribute with no data, allowed once per class and not inherited by subclasses.
 */
using System;

namespace Bentley.MicroStation.Templates.Support
    {
    [AttributeUsage (AttributeTargets.Class, Inherited=false, AllowMultiple=false)]
    public class InstanceOnLoadAttribute : Attribute
        {
        public InstanceOnLoadAttribute ()
            {
            }
        }
    }
