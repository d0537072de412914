/*
 * ListView that turns item taps into calls to a bindable command instead of keeping a selection:
 * each tap clears SelectedItem, then passes the tapped item to ItemClickCommand when CanExecute
 * allows.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace iService.Controls
{
    public class CustomListView : ListView
    {
        public static BindableProperty ItemClickCommandProperty = BindableProperty.Create(propertyName: "ItemClickCommand", returnType: typeof(ICommand), declaringType: typeof(CustomListView), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

        public ICommand ItemClickCommand
        {
            get => (ICommand)GetValue(ItemClickCommandProperty);

            set => SetValue(ItemClickCommandProperty, value);
        }

        public CustomListView()
        {
            base.ItemTapped += OnItemTapped;
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Runs before the null check, so the selection is cleared even for taps that are then
            // ignored.
            base.SelectedItem = null;

            if (e.Item == null)
            {
                return;
            }
            // With no command bound (the default is null), a tap only clears the selection.
            if (ItemClickCommand != null)
            {
                if (ItemClickCommand.CanExecute(e.Item))
                {
                    ItemClickCommand.Execute(e.Item);
                }
            }
        }
    }
}
