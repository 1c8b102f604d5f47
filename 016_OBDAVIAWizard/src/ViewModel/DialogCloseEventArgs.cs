/*
 * Carries whether a dialog was closed by applying its changes; the flag is fixed at construction.
 */
using System;

namespace OBDAVIAWizard.ViewModel
{
    public class DialogCloseEventArgs : EventArgs
    {
        public bool IsApplied { get; private set; }

        public DialogCloseEventArgs(bool isApplied)
        {
            IsApplied = isApplied;
        }
    }
}
