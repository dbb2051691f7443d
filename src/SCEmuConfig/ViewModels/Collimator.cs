/*
 * Wraps one collimator id as a view-model value whose setter calls OnPropertyChanged only when the
 * id actually changes.
 */
namespace SCEmuConfig.ViewModels
{
    [System.Diagnostics.DebuggerDisplay("Id = {collimatorId}")]
    public class Collimator : Utilities.ViewModelBase
    {
        private int collimatorId;

        public Collimator() { }

        /// <summary>
        /// Assigns the field directly, so building a copy never calls OnPropertyChanged.
        /// </summary>
        public Collimator(Collimator src)
        {
            collimatorId = src.CollimatorId;
        }

        public int CollimatorId
        {
            get
            {
                return collimatorId;
            }
            set
            {
                // Assigning an equal value, say 5 over 5, leaves the field as it is and calls
                // nothing.
                if (value != collimatorId)
                {
                    collimatorId = value;
                    OnPropertyChanged(nameof(CollimatorId));
                }
            }
        }
    }
}
