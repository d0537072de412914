/*
 * Supplies the fixed list of job statuses, from Accept On Site through Resolved, each paired with
 * an image loaded from an embedded resource. StatusListItem is the entry type used for each
 * status.
 */
using iService.Resources;
using System.Collections.Generic;
using Xamarin.Forms;

namespace iService.Models
{
#pragma warning disable 1591
    public class Status
    {
        /// <summary>
        /// Every read builds a new list, and each static property below also returns a new item
        /// with a new image source. Changing an item from one list therefore never affects a later
        /// read.
        /// </summary>
        public List<StatusListItem> StatusList => new List<StatusListItem> { AcceptOnSite, AcceptRemote, Driving, Arrived, Commenced, Paused, Resolved };

        /// <summary>
        /// These are expression-bodied factories rather than cached values, and all seven load the
        /// same embedded image resource.
        /// </summary>
        private static StatusListItem AcceptOnSite => new StatusListItem
        {
            Status = "Accept On Site",
            StatusImage = ImageSource.FromResource("iService.Resources.Images.test.png")
        };
        private static StatusListItem AcceptRemote => new StatusListItem
        {
            Status = "Accept Remote",
            StatusImage = ImageSource.FromResource("iService.Resources.Images.test.png")
        };
        private static StatusListItem Driving => new StatusListItem
        {
            Status = "Driving",
            StatusImage = ImageSource.FromResource("iService.Resources.Images.test.png")
        };
        private static StatusListItem Arrived => new StatusListItem
        {
            Status = "Arrived",
            StatusImage = ImageSource.FromResource("iService.Resources.Images.test.png")
        };
        private static StatusListItem Commenced => new StatusListItem
        {
            Status = "Commenced",
            StatusImage = ImageSource.FromResource("iService.Resources.Images.test.png")
        };
        private static StatusListItem Paused => new StatusListItem
        {
            Status = "Paused",
            StatusImage = ImageSource.FromResource("iService.Resources.Images.test.png")
        };
        private static StatusListItem Resolved => new StatusListItem
        {
            Status = "Resolved",
            StatusImage = ImageSource.FromResource("iService.Resources.Images.test.png")
        };
    }

    /// <summary>
    /// The Status list never sets StatusOrder, so it is null on every item that list returns.
    /// </summary>
    public class StatusListItem
    {
        public string Status { get; set; }
        public string StatusOrder { get; set; }
        public ImageSource StatusImage { get; set; }
    }
}
