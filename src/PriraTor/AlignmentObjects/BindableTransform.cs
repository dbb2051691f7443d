using PriraTor.AlignmentObjects.HelperClasses;
using ScanPackHelper;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Xml.Serialization;

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// Used to provide data exchange between components, during a run
    /// </summary>
    public class BindableTransform : INotifyPropertyChanged
    {
        /// <summary>
        /// A negative timeout means wait without a time limit.
        /// </summary>
        private const int NO_TIMEOUT = -1;
        volatile TransformStates _state = TransformStates.NotValid;
        /// <summary>
        /// Starts as the identity transform in the NotValid state until a producer sets it.
        /// </summary>
        Xform_3d_type _value = IDENTITY_TRANSFORM;
        private string _name = "";

        /// <summary>
        /// Shared list of transforms
        /// </summary>
        public static BindableTransform[]? Transforms { get; set; }

        /// <summary>
        /// Index tells the result which AO to belong to
        /// </summary>
        [ReadOnly(true)]
        public int Index { get; set; }

        /// <summary>
        /// Value to use during lookup
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnNameChanged();
            }
        }

        /// <summary>
        /// Result value of the lookup
        /// </summary>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public Xform_3d_type Value
        {
            get { return _value; }
            private set
            {
                _value = value;
            }
        }
        double _executionTime = -1;
        /// <summary>
        /// Execution time of the parent
        /// </summary>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public double ParentExecutionTime
        {
            get { return _executionTime; }
            private set
            {
                _executionTime = value;
            }
        }
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public AlignmentObject Parent { get; set; }
        /// <summary>
        /// If any scanner adjustments were made during or in preperation for the measurement this transform belogns to, Its time is here in milliseconds.
        /// Used to accurately calculate the execution time of the alignment.
        /// </summary>
        public float ScannerSetTime { get; set; }


        /// <summary>
        /// Marks weather this transform should considered usable to downstream components
        /// </summary>
        [XmlIgnore]
        public TransformStates State
        {
            get { return _state; }
            private set
            {
                _state = value;
            }
        }
        public event PropertyChangedEventHandler? PropertyChanged;
        public event PropertyChangedEventHandler? NameChanged;
        public event PropertyChangedEventHandler? StateChanged;
        void OnPropertyChanged()
        {
            // The event argument carries Index - 1 as text, so listeners can locate the transform
            // in the shared array.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs((Index - 1).ToString()));
        }
        void OnNameChanged()
        {
            NameChanged?.Invoke(this, new PropertyChangedEventArgs((Index - 1).ToString()));
        }
        void OnStateChanged()
        {
            StateChanged?.Invoke(this, new PropertyChangedEventArgs((Index - 1).ToString()));
        }

        /// <summary>
        /// Updates the internal value, and sets the state accordingly
        /// </summary>
        /// <param name="xform"></param>
        /// <param name="state"></param>
        public void SetValueAndState(Xform_3d_type xform, TransformStates state)
        {
            // Value is assigned before State so a waiter released by the state change already
            // reads the new transform.
            Value = xform;
            State = state;
            OnPropertyChanged();
            OnStateChanged();
        }
        /// <summary>
        /// Updates state
        /// </summary>
        /// <param name="state"></param>
        public void SetState(TransformStates state)
        {
            State = state;
            OnStateChanged();
        }

        /// <summary>
        /// For internal use
        /// </summary>
        internal void SetParentExecutionTime(double executionTime)
        {
            ParentExecutionTime = executionTime;
        }

        /// <summary>
        /// Busy-waits until a producer leaves NotValid. Throws on cancellation, on timeout, or when
        /// the final state is not Valid.
        /// </summary>
        public Xform_3d_type WaitAndGetValue(int timeout = NO_TIMEOUT, CancellationToken cancellationToken = new CancellationToken())
        {
            Stopwatch? alarm = null;
            bool couldBeCanceled = cancellationToken.CanBeCanceled;
            if (timeout >= 0)
            {
                alarm = Stopwatch.StartNew();
            }
            var spinwait = new SpinWait();
            while (State == TransformStates.NotValid)
            {
                if (couldBeCanceled)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }
                if (alarm is not null)
                {
                    if(alarm.ElapsedMilliseconds > timeout)
                        throw new InvalidOperationException("WaitAndGetValue timed out.");
                }
                // SpinWait yields more as iterations grow, so long waits stop consuming a full
                // core.
                spinwait.SpinOnce();
            }
            // Here the state is no longer NotValid
            if (State != TransformStates.Valid)
            {
                throw new InvalidOperationException(string.Format(Properties.Resources.TransformStateIsInvalid, this.Name,
                                                                                              TransformStates.Valid, State));
            }
            else
            {
                return _value;
            }
        }

        public devDept.Geometry.Transformation ToTransformation()
        {
            return HelperMethods.Xform_3d_type_To_Transformation(this.Value);
        }

        /// <summary>
        /// Singleton identity transform, used by BindableTransform
        /// </summary>
        internal  static readonly Xform_3d_type IDENTITY_TRANSFORM = new ()
        {
        Xx = 1, // identity, no rotation
        Yy = 1, // identity, no rotation
        Zz = 1, // identity, no rotation
        };
    }
}
