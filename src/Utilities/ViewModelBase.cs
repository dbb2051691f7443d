using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using FirmwareUpdateUtilities;

namespace Utilities
{
    /// <summary>
    /// Base class for view models. Derived from Dispose base and implements INotifyPropertyChanged.
    /// Raises property changed on a property changed.
    /// </summary>
    public class ViewModelBase : DisposeBase, INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Disposed flag
        /// </summary>
        private bool isDisposed;
        /// <summary>
        /// Static, so every instance shares one dispatcher, and the last constructor given a
        /// dispatcher replaces it for all of them.
        /// </summary>
        private static Dispatcher dispatcher;
        #endregion
        #region Constructor
        public ViewModelBase()
        {

        }
        /// <summary>
        /// Pass the interface thread's dispatcher here at least once before calling BeginInvoke or
        /// Invoke, or they fail on a null field.
        /// </summary>
        public ViewModelBase(Dispatcher dispatcher)
        {
            ViewModelBase.dispatcher = dispatcher;
        }

        #region Invokers
        /// <summary>
        /// Queues the action and returns at once without waiting for it to run.
        /// </summary>
        public void BeginInvoke(Action action, DispatcherPriority dispPrio = DispatcherPriority.Normal)
        {
            dispatcher.BeginInvoke(dispPrio, action);
        }
        public void Invoke(Action action, DispatcherPriority dispPrio = DispatcherPriority.Normal)
        {
            // When already on the dispatcher's thread the action runs directly, which avoids a
            // blocking cross-thread call and ignores the priority.
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                // Queued and waited for, as Mono's Dispatcher.Invoke never returns to another
                // thread; an exception of the action is thrown here, as Invoke does.
                Exception exception = null;
                using (var done = new ManualResetEventSlim())
                {
                    dispatcher.BeginInvoke(dispPrio, new Action(() =>
                    {
                        try { action(); }
                        catch (Exception ex) { exception = ex; }
                        finally { done.Set(); }
                    }));
                    done.Wait();
                }
                if (exception != null)
                {
                    throw exception;
                }
            }
        }
        #endregion
        #endregion

        #region OnPropertyChanged

        /// <summary>
        /// Event that is fired on a property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method that is called to notify that a property has been changed
        /// </summary>
        /// <param name="propertyName">Name of the changed property</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copies the handler before invoking, so an unsubscribe on another thread cannot cause
            // a null call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing) => UtilityMethods.DisposeImplementation(
            disposing, ref isDisposed, null, () => base.Dispose(disposing), null);
        #endregion
    }
}
