using FirmwareUpdate.EventArguments;
using FirmwareUpdate.Interfaces;
using FirmwareUpdateUtilities;
using Utilities;

namespace FirmwareUpdate.ViewModels
{
    /// <summary>
    /// A view model whose texts follow the culture: OnCultureChanged runs on each CultureChanged of
    /// the source until the view model is disposed.
    /// </summary>
    public abstract class ViewModelLocalizable : ViewModelBase
    {
        private ICultureChanged cultureChangedSource;
        private bool isDisposed;

        protected ViewModelLocalizable(ICultureChanged cultureChangedSource)
        {
            this.cultureChangedSource = cultureChangedSource;
            cultureChangedSource.CultureChanged += OnCultureChanged;
        }

        public abstract void OnCultureChanged(object sender, EventArgsCultureChanged e);

        protected override void Dispose(bool disposing) => UtilityMethods.DisposeImplementation(
            disposing, ref isDisposed, () => cultureChangedSource.CultureChanged -= OnCultureChanged, () => base.Dispose(disposing));
    }
}
