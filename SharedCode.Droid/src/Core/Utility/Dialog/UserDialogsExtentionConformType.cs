namespace Core.Utility.Dialog
{
    /// <summary>
    /// The kinds of extended confirm dialog, one per confirm builder.
    /// </summary>
    public enum UserDialogsExtentionConformType
    {
        RememberConfirm,
        ImageHeaderConfirm
    }
}
