/*
 * Raises PropertyChanged for bindings; a setter that calls OnPropertyChanged() gets its own
 * property name filled in through CallerMemberName.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Gartetro
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
