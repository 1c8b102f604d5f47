using System;
using System.Windows;

namespace OBDAVIAWizard.ViewModel
{
    /*
     * Use this class to persist its decorated window's position upon closing.
     * Next time it's instanced, the decorated window's position will default to where it was upon last closing.
     * It does this by observing the native window object's events (in this case: Close).
     */
    internal class WindowPositionSaver
    {
        public delegate void CommitCallback();
        public delegate void SaveCallback(Window wnd);

        protected Window Window { get; set; }
        protected CommitCallback CommitChangePosition { get; set; }
        protected Point StoredLocation { get; set; }
        protected Size StoredSize { get; set; }
        protected SaveCallback SavePosition { get; set; }

        #region <Events>

        /// <summary>
        /// Constructor. Define the window to be decorated/"observed", the storage conventions, 
        /// and the callback methods to save the position and notify MVVM listeners of changes.
        /// </summary>
        /// <param name="wnd">Window object to save position to.</param>
        /// <param name="loc">Current stored location, utilized upon display. MUST be stored outside of decorated window.</param>
        /// <param name="saver">Callback method that stores the window's position.</param>
        /// <param name="commiter">Callback method. Pass Model.CommitPosition() to alert subscribers.</param>
        public WindowPositionSaver(Window wnd, Point loc, SaveCallback saver, CommitCallback commiter)
        {
            Window = wnd;
            StoredLocation = loc;
            StoredSize = Size.Empty;

            SavePosition = saver;
            CommitChangePosition = commiter;

            // Centering is the default; OnLoaded moves the window only when a usable position was
            // stored.
            Window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            Window.Loaded += OnLoaded;
            Window.Closed += OnClosed;
        }

        /// <summary>
        /// Constructor. Define the window to be decorated/"observed", the storage conventions, 
        /// and the callback methods to save the position and notify MVVM listeners of changes.
        /// </summary>
        /// <param name="wnd">Window object to save position to.</param>
        /// <param name="loc">Current stored location, utilized upon display. MUST be stored outside of decorated window.</param>
        /// <param name="size">Current stored size, utilized upon display.</param>
        /// <param name="saver">Callback method that stores the window's position.</param>
        /// <param name="commiter">Callback method. Pass Model.CommitPosition() to alert subscribers.</param>
        public WindowPositionSaver(Window wnd, Point loc, Size size, SaveCallback saver, CommitCallback commiter)
        {
            Window = wnd;
            StoredLocation = loc;
            StoredSize = size;

            SavePosition = saver;
            CommitChangePosition = commiter;

            Window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            Window.Loaded += OnLoaded;
            Window.Closed += OnClosed;
        }

        /// <summary>
        /// Moves the window to the stored location and size.
        /// </summary>
        protected virtual void OnLoaded(object sender, EventArgs e)
        {
            // A stored location of (0,0) counts as nothing stored, so the window stays centered.
            if (StoredLocation.X != 0 || StoredLocation.Y != 0)
            {
                // Without a stored size the stored location is not applied either.
                if (!StoredSize.IsEmpty)
                {
                    MoveWindow(Window, StoredLocation, StoredSize);
                }
            }
        }

        /// <summary>
        /// Saves the window's position unless the dialog was cancelled.
        /// </summary>
        protected virtual void OnClosed(object sender, EventArgs e)
        {
            // DialogResult is null when never set, so only an explicit false skips saving; a close
            // with no result still saves.
            if (Window.DialogResult == false || SavePosition == null)
            {
                return;
            }

            // The position is saved before the commit so notified subscribers see the new values.
            SavePosition(Window);
            if (CommitChangePosition != null)
            {
                CommitChangePosition();
            }
        }

        #endregion // </Events>

        private static void MoveWindow(Window wnd, Point loc, Size size)
        {
            // Only the primary screen's bounds are checked, so a location beyond them, such as on
            // another monitor, recenters the window.
            Size screenSize = new Size(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);

            // The window is moved only if some of it would lie on screen; with a width of 400, X =
            // -400 recenters while X = -399 is accepted.
            if (loc.X <= 0 - wnd.Width || loc.Y <= 0 - wnd.Height || screenSize.Width <= loc.X || screenSize.Height <= loc.Y ||
                (loc.X == 0 && loc.Y == 0)) // Don't move
            {
                wnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                wnd.Left = loc.X;
                wnd.Top = loc.Y;

                // The stored size is applied only if it meets the window's minimums; otherwise the
                // window moves but keeps its current size.
                if (!size.IsEmpty && wnd.MinWidth <= size.Width && wnd.MinHeight <= size.Height) // Resize
                {
                    wnd.Width = size.Width;
                    wnd.Height = size.Height;
                }
            }
        }
    }
}
