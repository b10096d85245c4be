namespace Core.Utility.DialogUtil
{
    /// <summary>
    /// Callers that import Core.Utility.DialogUtil name the dialogs either Dialog or
    /// DialogUtil.Dialog; this nested Dialog makes the second name reach the same static members.
    /// </summary>
    public static class DialogUtil
    {
        public sealed class Dialog : global::Core.Utility.DialogUtil.Dialog
        {
            private Dialog()
            {
            }
        }
    }
}
