namespace Core.Utility.CSV
{
    /// <summary>
    /// One "title,value" line of the description block at the top of a CSV report.
    /// </summary>
    public class CSVDescriptions
    {
        public string Title { get; set; }

        public string Value { get; set; }
    }
}
