/*
 * Carries a row's Label and ImageSource, which OneStepViewCell binds, plus ManagerFolder,
 * ManagerItem and Type values.
 */
using System;
using iService.Connector.Model;
using Xamarin.Forms;

namespace iService.Models.ViewCells
{
    public class OnestepViewCellModel
    {
        public string Label { get; set; }

        public ImageSource ImageSource { get; set; }

        public ManagerFolder ManagerFolder { get; set; }

        public ManagerItem ManagerItem { get; set; }

        public Type Type { get; set; }
    }
}
