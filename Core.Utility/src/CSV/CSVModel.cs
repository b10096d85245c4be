using System.Collections.Generic;

namespace Core.Utility.CSV
{
    /// <summary>
    /// Content of a CSV report, written by CSVGenerator in this order: Title, the descriptions
    /// (one "title,value" line each), an empty line, DataHeader and the DataRecords, an empty
    /// line, then the Footers. Values are written as given, so a value holding commas spreads over
    /// several cells.
    /// </summary>
    public class CSVModel
    {
        public string Title { get; set; }

        public List<CSVDescriptions> Descriptions { get; set; } = new List<CSVDescriptions>();

        public string DataHeader { get; set; }

        public List<string> DataRecords { get; set; } = new List<string>();

        public List<string> Footers { get; set; } = new List<string>();

        public void AddDescription(string title, string value)
        {
            if (Descriptions == null)
            {
                Descriptions = new List<CSVDescriptions>();
            }
            Descriptions.Add(new CSVDescriptions { Title = title, Value = value });
        }
    }
}
