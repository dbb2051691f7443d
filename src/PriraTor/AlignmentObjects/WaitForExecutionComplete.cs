/*
 * WaitForStateAsync returns a task that finishes once State is set to Completed. The object cannot
 * be reset, so it signals only once, and later Completed assignments do nothing.
 */
using System.Threading.Tasks;

namespace PriraTor.AlignmentObjects
{
    public class WaitForExecutionComplete
    {
        private AlignmentExecutionState _state;
        public AlignmentExecutionState State
        {
            get => _state;
            set
            {
                _state = value;
                // complete once when state == Completed
                if (_state == AlignmentExecutionState.Completed)
                    _tcs.TrySetResult(true);
            }
        }

        private TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();
        public async Task WaitForStateAsync()
        {
            await _tcs.Task;
        }
    }
}
