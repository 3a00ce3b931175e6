namespace Bentley.Building.Mechanical.ComponentLibrary.Common
{
    /// <summary>
    /// How a body set or cutting tool set is saved (the option of BMGatheredElement.SaveBodySet / SaveCuttingToolSet).
    /// </summary>
    public enum BMSave
    {
        Normal = 0
    }

    /// <summary>
    /// How cut pieces are united (the option of BMGatheredElement.SetCuttingToolSubsetKeepPoint).
    /// </summary>
    public enum BMFlangeUnionType
    {
        FlangeFlange = 0
    }

    /// <summary>
    /// The fill mode handed to BMApplication.Create*Element (-1: the element keeps the default fill).
    /// </summary>
    public static class BMdEntityType
    {
        public const int DefaultVisible = -1;
    }
}
