namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Which reference models a DgnEC connection reaches besides its root model.
    /// </summary>
    public enum ReferenceModelScopeOptions
    {
        AttachedOnly,
        AllNested,
        ActiveModelOnly,
        None = ActiveModelOnly,
        NoReferenceModels = ActiveModelOnly,
        ThisReferenceModel = ActiveModelOnly,
        RMS_Exclude = ActiveModelOnly,
        OnlyAttachmentsOfActiveModel = AttachedOnly,
        AttachedReferenceModels = AttachedOnly,
        RMS_TopOnly = AttachedOnly,
        AllMembers = AllNested,
        RMS_All = AllNested,
        SearchAllModelsInTheFile = AllNested,
    }
}
