using System.Windows;

namespace QualeVex.Core.Views.Implementation
{
    public class MessageBoxService : IMessageBoxService
    {
        public void ShowMessage(string messageBoxText, string caption)
        {
            MessageBox.Show(messageBoxText, caption);
        }

        public MessageBoxResult ShowMessage(string messageBoxText, string caption, MessageBoxButton button)
        {
            return MessageBox.Show(messageBoxText, caption, button);
        }

        public MessageBoxResult ShowMessage(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }
}
