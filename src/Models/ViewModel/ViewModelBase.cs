/*
 * Base for the view models here: it raises PropertyChanged by name and drops all listeners on
 * Dispose.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DaliGatewayConfiguration.Models.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, the caller's member name is used; the properties in these classes pass
        /// their names explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate first means a handler removed on another thread after the null
            // check cannot leave a null to invoke.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public virtual void Dispose()
        {
            // Clearing the event detaches every subscriber, so any later OnPropertyChanged call
            // reaches no one. DeviceWrapper calls this only after its own cleanup has notified.
            PropertyChanged = null;
        }
    }
}
