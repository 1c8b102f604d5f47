using System.Windows;

namespace OBDAVIAWizard.Localization
{
    /// <summary>
    ///     Event manager for core CurrentCultureChanged event.
    /// </summary>
    public class CultureChangedEventManager: WeakEventManager
    {
        #region Accessors
        /// <summary>
        ///     Weak event manager based on current event manager type.
        /// </summary>
        private static CultureChangedEventManager CurrentManager
        {
            get
            {
                // WPF stores the manager, and one is created on first use.
                CultureChangedEventManager manager =
                        (CultureChangedEventManager) GetCurrentManager(typeof(CultureChangedEventManager));
                if (manager == null)
                {
                    manager = new CultureChangedEventManager();
                    // Once registered, later lookups return this instance, so every listener
                    // shares one subscription to CultureChanged.
                    SetCurrentManager(typeof(CultureChangedEventManager), manager);
                }
                return manager;
            }
        }
        /// <summary>
        ///     Add listener to event of this manager's type.
        /// </summary>
        /// <param name="source">Sender of CultureChangedEvent.</param>
        /// <param name="listener">Listener to add.</param>
        public static void AddListener(LocalizationManager source, IWeakEventListener listener)
        {
            // When the first listener is added for a source, WPF calls StartListening, which
            // attaches to CultureChanged. The source itself is held weakly.
            CurrentManager.ProtectedAddListener(source, listener);
        }
        /// <summary>
        ///     Remove listener from event of this manager's type.
        /// </summary>
        /// <param name="source">Sender of CultureChangedEvent.</param>
        /// <param name="listener">Listener to remove.</param>
        public static void RemoveListener(LocalizationManager source, IWeakEventListener listener)
        {
            // When the last listener for the source is removed, WPF calls StopListening, which
            // detaches the handler.
            CurrentManager.ProtectedRemoveListener(source, listener);
        }
        #endregion Accessors

        #region Callbacks
        /// <summary>
        ///     Event handler for event from weak event manager source.
        /// </summary>
        /// <param name="sender">Object sender event.</param>
        /// <param name="e">Arguments of specified event.</param>
        private void OnCultureChanged(object sender, System.EventArgs e)
        {
            // DeliverEvent calls ReceiveWeakEvent on each listener that is still alive and skips
            // collected ones.
            DeliverEvent(sender, e);
        }
        #endregion Callbacks

        #region WeakEventManager Members
        /// <summary>
        ///     Subscribe to event from source object.
        /// </summary>
        /// <param name="source">Object to subscribe for.</param>
        protected override void StartListening(object source)
        {
            ((LocalizationManager) source).CultureChanged  += OnCultureChanged;
        }
        /// <summary>
        ///     Unsubscribe from event from source object.
        /// </summary>
        /// <param name="source">Object to unsubscribe from.</param>
        protected override void StopListening(object source)
        {
            ((LocalizationManager) source).CultureChanged  -= OnCultureChanged;
        }
        #endregion WeakEventManager Members
    }
}
