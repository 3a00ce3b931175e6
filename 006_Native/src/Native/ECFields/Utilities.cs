/*
 * Looks up strings in this assembly's ECFieldStrings resources, falling back to the key, and shows
 * messages in MicroStation's status line.
 */
using System.Resources;

namespace ObneVik
{
  public enum ECMessagingStatus
  {
    Info = 0,
    Warning = 1,
    Error = 2,
  }

  // The part's localized strings (ECFieldStrings.resx) and its messages to the user.
  public static class Utilities
  {
    private static ResourceManager s_strings = new ResourceManager("ObneVik.ECFieldStrings", typeof(Utilities).Assembly);

    public static string GetLocalizedString(string key)
    {
      string value = s_strings.GetString(key);
      // A key with no resource entry is shown as the key itself.
      return null == value ? key : value;
    }

    public static void ShowMessage(ECMessagingStatus status, string key)
    {
      string message = GetLocalizedString(key);
      // Only Error gets the localized "Error: " prefix; Info and Warning show the plain text.
      if (ECMessagingStatus.Error == status)
        message = GetLocalizedString("Error") + ": " + message;
      Bentley.MicroStation.SystemAddIn.Instance.MessageCenter.StatusMessage = message;
    }
  }
}
