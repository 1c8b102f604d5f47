/*
 * Holds the state the input dialog binds to: the title, the prompt and the editable response. Each
 * raises a change notification only when its value changes under ordinal comparison. The OK and
 * Cancel commands take the window as their parameter, close it and record the outcome in
 * DialogResult. The service reads DialogResult after the modal call returns.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace QualeVex.Core.Views.InputDialog
{
    internal class InputDialogViewModel : ViewModelBase
    {
        private string _title = "Title";
        private string _prompt = "Prompt";
        private string? _response;
        /// <summary>
        /// Stays false unless OK runs, so a window closed from its title bar reads as cancelled.
        /// </summary>
        private bool _dialogResult;

        public InputDialogViewModel()
        {
            OkCommand = new RelayCommand<ICloseable>(OnOkExecute);
            CancelCommand = new RelayCommand<ICloseable>(OnCancelExecute);
        }

        public string Title
        {
            get => this._title;
            set
            {
                if (string.Equals(this._title, value, StringComparison.Ordinal))
                    return;
                this._title = value;
                this.RaisePropertyChanged(nameof(Title));
            }
        }

        public string Prompt
        {
            get => this._prompt;
            set
            {
                if (string.Equals(this._prompt, value, StringComparison.Ordinal))
                    return;
                this._prompt = value;
                this.RaisePropertyChanged(nameof(Prompt));
            }
        }

        public string? Response
        {
            get => this._response;
            set
            {
                if (string.Equals(this._response, value, StringComparison.Ordinal))
                    return;
                this._response = value;
                this.RaisePropertyChanged(nameof(Response));
            }
        }

        public bool DialogResult
        {
            get => this._dialogResult;
            private set
            {
                if (this._dialogResult == value)
                    return;
                this._dialogResult = value;
                this.RaisePropertyChanged(nameof(DialogResult));
            }
        }

        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Closes the window first. The modal ShowDialog cannot return before this handler finishes
        /// on the UI thread, so DialogResult is still set in time. A null parameter skips the close
        /// but still records the result.
        /// </summary>
        private void OnOkExecute(ICloseable? window)
        {
            window?.Close();
            this.DialogResult = true;
        }

        private void OnCancelExecute(ICloseable? window)
        {
            window?.Close();
            this.DialogResult = false;
        }
    }
}
