namespace Core.Utility.Custom
{
    /// <summary>
    /// The search box of a filtered list. Setting SearchText raises a change only when the text
    /// differs.
    /// </summary>
    public class FilterFormFields : ObservableObject
    {
        string _searchText;

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }
    }

    /// <summary>
    /// The same search box under the spelling some lists use.
    /// </summary>
    public class FilterFormFileds : FilterFormFields
    {
    }
}
