using System.Collections.Generic;

namespace iService.Connector.Model
{
    /// <summary>
    /// A folder of a tree, with its sub-folders and items.
    /// </summary>
    public class ManagerFolder
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<ManagerFolder> ChildFolders { get; set; }
        public List<ManagerItem> ChildItems { get; set; }
    }
}
