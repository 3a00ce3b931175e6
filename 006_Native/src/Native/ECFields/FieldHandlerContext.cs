/*
 * Two enums with explicit values, so each member keeps a fixed integer however the members are
 * ordered. FormatTokenID spans 1 to 21 with 14 unused, and FormatType spans 0 to 11 with each
 * value used once.
 */
namespace ObneVik
{
  internal enum FormatTokenID
  {
    Linear = 4,
    Angle = 3,

    RemainingFormat = 20,
    QConversions = 19,
    ListSeparator = 18,
    ZeroSuppression = 17,
    ThousandsSeparator = 16,
    PrefixSuffix = 15,

    Precision = 13,
    UnknownQF = 12,
    Conversion = 11,
    TextTrans = 10,
    LineWeight = 9,
    CoordinateMask = 8,
    DecimalSeparator = 7,

    Bytes = 5,

    FileName = 2,
    DateTime = 21,

    TextCase = 1,
    Boolean = 6,
  }

  public enum FormatType
  {
    CustomExtended = 11,
    Volume = 9,
    Area = 8,
    IndexedString = 7,
    Filesize = 4,
    Distance = 3,
    Filename = 2,
    Date = 1,
    Boolean = 5,
    String = 0,
    Point = 10,
    Angle = 6,
  }
}
