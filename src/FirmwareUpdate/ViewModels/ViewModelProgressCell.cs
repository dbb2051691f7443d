using System;
using System.Drawing;
using Utilities;

namespace FirmwareUpdate.ViewModels
{
    /// <summary>
    /// A controller row's progress: started by SetEnabled(true), advanced once a second by
    /// TimerTickOnUIThread against the estimated time, ended by SetEnabled(false) or SetFailed.
    /// Past the estimate the bar turns into a moving marquee segment.
    /// </summary>
    public class ViewModelProgressCell : ViewModelBase
    {
        private const int MarqueeStep = 10;
        private const int MarqueeWidth = 30;

        private bool isInProgress;
        private bool isDone;
        private bool isCancelled;
        private bool isMarqueeMode;
        private string failedText;
        private int startingPercentage;
        private int endingPercentage;
        private DateTime startTime;

        public int EstimatedTimeMinutes { get; set; } = ViewModelFirmwareRecord.EstimatedTimeMinutesUpgradeFirmware;

        /// <summary>
        /// A row that never started shows no percentage.
        /// </summary>
        public bool IsDrawText => IsInProgress || IsDone;

        public Color Color => IsDone ? Color.Green : Color.SteelBlue;

        public bool IsInProgress
        {
            get => isInProgress;
            private set { if (isInProgress != value) { isInProgress = value; OnPropertyChanged(); } }
        }

        public bool IsDone
        {
            get => isDone;
            private set { if (isDone != value) { isDone = value; OnPropertyChanged(); } }
        }

        public bool IsCancelled
        {
            get => isCancelled;
            private set { if (isCancelled != value) { isCancelled = value; OnPropertyChanged(); } }
        }

        public bool IsMarqueeMode
        {
            get => isMarqueeMode;
            private set { if (isMarqueeMode != value) { isMarqueeMode = value; OnPropertyChanged(); } }
        }

        public string FailedText
        {
            get => failedText;
            private set { if (failedText != value) { failedText = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// The percentage shown; in marquee mode the start of the moving segment.
        /// </summary>
        public int StartingPercentage
        {
            get => startingPercentage;
            private set { if (startingPercentage != value) { startingPercentage = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// The end of the bar.
        /// </summary>
        public int EndingPercentage
        {
            get => endingPercentage;
            private set { if (endingPercentage != value) { endingPercentage = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// Enabled starts from 0 %; disabled stops, and with setToFullWidth shows the job as done.
        /// </summary>
        public void SetEnabled(bool enabled, bool setToFullWidth)
        {
            IsMarqueeMode = false;
            if (enabled)
            {
                startTime = DateTime.Now;
                FailedText = null;
                IsCancelled = false;
                IsDone = false;
                SetPercentage(0);
            }
            else if (setToFullWidth)
            {
                IsDone = true;
                SetPercentage(100);
            }
            IsInProgress = enabled;
        }

        /// <summary>
        /// Stops with the label shown instead of a bar.
        /// </summary>
        public void SetFailed(string label, bool isCancelled)
        {
            IsMarqueeMode = false;
            SetPercentage(0);
            FailedText = label;
            IsCancelled = isCancelled;
            IsInProgress = false;
        }

        public void TimerTickOnUIThread()
        {
            int percentage = (int)((DateTime.Now - startTime).TotalMinutes * 100 / EstimatedTimeMinutes);
            if (percentage < 100)
            {
                SetPercentage(percentage);
            }
            else
            {
                IsMarqueeMode = true;
                StartingPercentage = (StartingPercentage + MarqueeStep) % (100 - MarqueeWidth);
                EndingPercentage = StartingPercentage + MarqueeWidth;
            }
        }

        private void SetPercentage(int percentage)
        {
            StartingPercentage = percentage;
            EndingPercentage = percentage;
        }
    }
}
