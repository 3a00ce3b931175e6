// Stand-in for Bentley.ECObjects.ECTypeHelper (EC framework): what kind of EC type a type is, by its name.
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects
{
    public static class ECTypeHelper
    {
        public static bool IsPrimitive(IECType type) => type is IECPrimitiveType;
        public static bool IsString(IECType type) => type?.Name == "string";
        public static bool IsInteger(IECType type) => type?.Name == "int";
        public static bool IsLong(IECType type) => type?.Name == "long";
        public static bool IsDouble(IECType type) => type?.Name == "double";
        public static bool IsBoolean(IECType type) => type?.Name == "boolean";
    }
}
