/*
 * Base form that carries a disposable view model as DataContext, centers itself on its owner when
 * loaded, and disposes the view model along with the form.
 */
using System;
using System.Windows.Forms;
using FirmwareUpdateUtilities;
using FirmwareUpdateUtilities.Extensions;

namespace FirmwareUpdate.Views
{
    public class FormLocalizable<T> : Form where T : class, IDisposable
    {
        bool isDisposed;

        /// <summary>
        /// This constructor leaves DataContext null and hooks no Load handler, so the form is not
        /// centered on an owner.
        /// </summary>
        public FormLocalizable()
        {
        }

        public T DataContext { get; protected set; }

        public FormLocalizable(Form owner, T dataContext)
        {
            DataContext = dataContext;
            Owner = owner;

            Load += FormLocalizable_Load;
        }

        private void FormLocalizable_Load(object sender, EventArgs e)
        {
            this.LimitedCenterToOwner(Owner);
        }

        protected virtual void NonDesignerDispose(bool disposing)
        {
        }

        /// <summary>
        /// Derived cleanup in NonDesignerDispose runs before the view model is disposed, and base
        /// form disposal is passed as a separate step; isDisposed is the flag DisposeImplementation
        /// tracks.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            UtilityMethods.DisposeImplementation(
                disposing,
                ref isDisposed,
                () =>
                {
                    NonDesignerDispose(disposing);
                    DataContext?.Dispose();
                },
                () =>
                {
                    base.Dispose(disposing);
                });
        }
    }
}
