/*
 * Holds a class name given at construction and a flag that stays false until set.
 */
namespace Bentley.Plant.Utilities
{
    class InstanceDefinedAsClassCallbackArgument
    {
        public string ClassName;
        public bool InstanceDefinedAsClass;

        public InstanceDefinedAsClassCallbackArgument(string className)
        {
            this.ClassName = className;
        }

    }
}
