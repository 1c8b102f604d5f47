using System;
using System.Windows;

namespace OBDAVIAWizard.Localization
{
    /// <summary>
    ///     Utility class that suppport localizing data. Inheritor can be used as Binding parameter.
    /// </summary>
    public abstract class BaseLocalizationListener: IWeakEventListener, IDisposable
    {
		#region Construction and Destruction
		/// <summary>
        ///     Constructor.
        /// </summary>
        protected BaseLocalizationListener()
        {
            // Registration goes through the weak event manager, so LocalizationManager.Instance
            // does not keep this listener alive, and a listener that is never disposed can still
            // be collected.
            CultureChangedEventManager.AddListener(LocalizationManager.Instance, this);
        }
        #endregion Construction and Destruction

        #region WeakEventListener Members
        /// <summary>
        ///     Called when weak event happens.
        /// </summary>
        /// <param name="managerType">Type of manager.</param>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event arguments.</param>
        /// <returns>True of object used sfuccessfully handled event.</returns>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only culture-change deliveries are handled. Returning false reports any other
            // manager's event as not handled.
            if (managerType == typeof(CultureChangedEventManager))
            {
                OnCultureChanged();
                return true;
            }
            return false;
        }
        #endregion WeakEventListener Members

        #region IDisposable Members
        /// <summary>
        ///     Dispose this object and release connections to other objects.
        /// </summary>
        public void Dispose()
        {
            // Must name the same source used in the constructor, or the registration stays in
            // place.
            CultureChangedEventManager.RemoveListener(LocalizationManager.Instance, this);
            // No finalizer is declared here, so this only matters for an inheritor that adds one.
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Members

        #region Helper Methods
        /// <summary>
        ///     Called when culture changed to update data for Users converting localized data.
        /// </summary>
        protected abstract void OnCultureChanged();
        #endregion Helper Methods
    }
}
