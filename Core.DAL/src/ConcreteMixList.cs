using System.Collections.Generic;

namespace Core.DAL
{
    /// <summary>
    /// One group of a grouped mix list: Header names the group (a plant), the items are the rows
    /// shown for its mixes.
    /// </summary>
    public class ConcreteMixList : List<object>
    {
        public string Header { get; set; }
    }
}
