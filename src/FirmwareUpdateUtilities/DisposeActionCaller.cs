/*
 * Runs the given action on each Dispose call, letting a using block end with cleanup; a null
 * action is skipped.
 */
using System;

namespace FirmwareUpdateUtilities
{
    public class DisposeActionCaller : IDisposable
    {
        private Action action;

        public DisposeActionCaller(Action action)
        {
            this.action = action;
        }
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            action?.Invoke();
        }
    }
}
