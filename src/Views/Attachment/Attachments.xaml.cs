/*
 * Shows attachments, and the constructor used picks the binding context: a view model built from
 * the read response alone, or one that also takes a caller-supplied attachment list.
 */
using iService.Models.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using iService.Models;

namespace iService.Views.Attachment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Attachments : ContentView
    {
        public Attachments(Connector.Model.ReadResponse readResponse)
        {
            InitializeComponent();

            BindingContext = new AttachmentViewModel(readResponse);
        }

        public Attachments(Connector.Model.ReadResponse readResponse, List<AttachmentsModel> itemSource)
        {
            InitializeComponent();

            // The given itemSource goes straight to this view model together with the response.
            BindingContext = new AttachmentNewItemsViewModel(readResponse, itemSource);
        }
    }
}
