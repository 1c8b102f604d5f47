/*
 * Holds two strings for binding; each setter raises a change notification only when the value
 * changes.
 */
using OBDAVIAWizard.ViewModel;

namespace OBDAVIAWizard.View {
   public class Pwd2Copy : PropertyChangedBase {
      string _first;
      string _second;

      public string First {
         get { return _first; }
         set {
            if (_first != value) {
               _first = value;
               RaisePropertyChanged("First");
            }
         }
      }

      public string Second {
         get { return _second; }
         set {
            if (_second != value) {
               _second = value;
               RaisePropertyChanged("Second");
            }
         }
      }

      /// <summary>
      /// Because this goes through the setter, a null init leaves First null and raises no
      /// notification.
      /// </summary>
      public Pwd2Copy(string init) {
         First = init;
      }
   }
}
