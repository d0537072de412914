/*
 * A minimal INotifyPropertyChanged base: OnPropertyChanged raises PropertyChanged, and
 * CallerMemberName supplies the property name when a setter calls it without arguments.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace iService.Models.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
