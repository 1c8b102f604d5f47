/*
 * Holds the code-behind of the grid control and CustomXmlElement, the model for one grid row. The
 * code-behind copies the grid's selection into the view model's SelectedItems, which the delete
 * and move commands read. A CustomXmlElement is read from an XElement, taking defaults for missing
 * attributes from a standard element. It is edited through setters that trim input and refuse
 * blank or locked changes, and it marks itself dirty on any change after construction. ToXElement
 * writes it back.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using QualeVex.OpenXml.DocProperties;

namespace QualeVex.Core.Views.DocPropertiesDialog
{
    internal partial class CustomXmlElementsUserControl : UserControl
    {
        public CustomXmlElementsUserControl()
        {
            HostedApplication.EnsureApplicationResources();
            this.InitializeComponent();
        }

        /// <summary>
        /// The grid's selection is not bindable, so it is copied into the view model's list.
        /// </summary>
        void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no view model as DataContext, selection changes are ignored.
            if (!(this.DataContext is CustomXmlElementsViewModel viewModel))
            {
                return;
            }

            // OfType skips any selected item that is not a row model; removals run before
            // additions, so an item found in both lists ends up selected.
            foreach (var item in e.RemovedItems.OfType<CustomXmlElement>())
            {
                viewModel.SelectedItems.Remove(item);
            }

            foreach (var item in e.AddedItems.OfType<CustomXmlElement>())
            {
                viewModel.SelectedItems.Add(item);
            }
        }
    }

    /// <summary>
    /// Field defaults match the setters' fallbacks: Scope falls back to "Document" and Value to an
    /// empty string.
    /// </summary>
    public class CustomXmlElement : INotifyPropertyChanged
    {
        string _tag = string.Empty;
        bool _isTracked;
        string _dataColumnName = string.Empty;
        bool _includeInFileName;
        bool _isGrouped;
        bool _isPreserved;
        string _scope = "Document";
        string _value = string.Empty;

        /// <summary>
        /// A row made by the grid is not bound and starts clean; the handler then flags it dirty on
        /// its first property change.
        /// </summary>
        public CustomXmlElement()
        {
            this.IsBound = false;
            this.IsDirty = false;

            this.PropertyChanged += (sender, e) => { this.IsDirty = true; };
        }

        /// <summary>
        /// Values missing from element are filled from standardElement, and each such fill sets
        /// IsDirty so the upgraded row counts as changed.
        /// </summary>
        public CustomXmlElement(XElement element, XElement standardElement, bool isBound)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // IsBound is set first, and _tag is written directly, because the Tag setter refuses
            // any change while the row is bound.
            this.IsBound = isBound;
            this.IsDirty = false;
            this._tag = element.Name.LocalName;
            var isTrackedValue = element.Attribute(DP.track)?.Value;

            if (string.IsNullOrWhiteSpace(isTrackedValue))
            {
                // Example: with no track attribute and a standard value of "true", IsTracked
                // becomes true and the row is dirty; when both are missing, "false" is used.
                isTrackedValue = standardElement?.Attribute(DP.track)?.Value ?? "false";
                this.IsDirty = true;
            }

            // A value that does not parse, such as "yes", gives false without marking the row
            // dirty.
            this.IsTracked = bool.TryParse(isTrackedValue, out var parsedIsTrackedValue)
                              && parsedIsTrackedValue;

            // The setter ignores null and blank values, so a missing attribute leaves the empty
            // default and the check below runs.
            this.DataColumnName = element.Attribute(DP.dataColumnName)?.Value;
            if (string.IsNullOrWhiteSpace(this.DataColumnName))
            {
                var dataColumnNameValue = standardElement?.Attribute(DP.dataColumnName)?.Value;
                // Example: with no standard name and the tag "author", the column name becomes
                // "Author".
                this.DataColumnName = ProduceDataColumnName(dataColumnNameValue, this._tag);
                this.IsDirty = true;
            }

            // Only an outline level above 1 counts as grouped; because ToXElement writes 2 or 1, a
            // stored 3 is saved back as 2.
            this.IsGrouped = int.TryParse(element.Attribute(DP.outlineLevel)?.Value, out var outlineLevelValue) &&
                              outlineLevelValue > 1;
            this.IncludeInFileName = bool.TryParse(element.Attribute(DP.includeInFileName)?.Value,
                                                    out var parsedIncludeInFileNameValue)
                                      && parsedIncludeInFileNameValue;
            // IsPreserved is set after Tag and DataColumnName, so its guard in their setters does
            // not block this constructor.
            this.IsPreserved =
                bool.TryParse(element.Attribute(DP.preserve)?.Value, out var parsedIsPreservedValue)
                && parsedIsPreservedValue;
            // A missing scope passes null to the setter, which stores "Document".
            this.Scope = element.Attribute(DP.scope)?.Value;
            this.Value = element.Value;

            // The handler is attached last, so the setter calls above do not flag the row dirty.
            this.PropertyChanged += (sender, e) => { this.IsDirty = true; };
        }

        public string Tag
        {
            get => this._tag;
            set
            {
                if (string.Equals(this._tag, value, StringComparison.Ordinal))
                {
                    return;
                }

                // The change is dropped silently, without notification, when the row is preserved
                // or bound or the new value is blank.
                if (!(this.IsPreserved || this.IsBound || string.IsNullOrWhiteSpace(value)))
                {
                    this._tag = value.Trim();
                    this.OnPropertyChanged(args: new PropertyChangedEventArgs(nameof(this.Tag)));
                }
            }
        }

        public bool IsTracked
        {
            get => this._isTracked;
            set
            {
                if (this._isTracked == value)
                {
                    return;
                }

                this._isTracked = value;
                this.OnPropertyChanged(args: new PropertyChangedEventArgs(nameof(this.IsTracked)));
            }
        }

        public string DataColumnName
        {
            get => this._dataColumnName;
            set
            {
                if (string.Equals(this._dataColumnName, value, StringComparison.Ordinal))
                {
                    return;
                }

                // Only IsPreserved blocks renaming here; unlike Tag, a bound row may still change
                // its column name.
                if (!(this.IsPreserved || string.IsNullOrWhiteSpace(value)))
                {
                    this._dataColumnName = value.Trim();
                    this.OnPropertyChanged(args: new PropertyChangedEventArgs(nameof(this.DataColumnName)));
                }
            }
        }

        public bool IncludeInFileName
        {
            get => this._includeInFileName;
            set
            {
                if (this._includeInFileName == value)
                {
                    return;
                }

                this._includeInFileName = value;
                this.OnPropertyChanged(args: new PropertyChangedEventArgs(nameof(this.IncludeInFileName)));
            }
        }

        public bool IsGrouped
        {
            get => this._isGrouped;
            set
            {
                if (this._isGrouped == value)
                {
                    return;
                }

                this._isGrouped = value;
                this.OnPropertyChanged(args: new PropertyChangedEventArgs(nameof(this.IsGrouped)));
            }
        }

        public bool IsPreserved
        {
            get => this._isPreserved;
            set
            {
                if (this._isPreserved == value)
                {
                    return;
                }

                this._isPreserved = value;
                this.OnPropertyChanged(args: new PropertyChangedEventArgs(nameof(this.IsPreserved)));
            }
        }

        public string Scope
        {
            get => this._scope;
            set
            {
                if (string.Equals(this._scope, value, StringComparison.Ordinal))
                {
                    return;
                }

                // A blank scope is stored as "Document", never as empty.
                this._scope = string.IsNullOrWhiteSpace(value)
                    ? "Document"
                    : value.Trim();
                this.OnPropertyChanged(args: new PropertyChangedEventArgs(nameof(this.Scope)));
            }
        }

        public string Value
        {
            get => this._value;
            set
            {
                if (string.Equals(this._value, value, StringComparison.Ordinal))
                {
                    return;
                }

                // A value of only whitespace is stored as an empty string.
                this._value = string.IsNullOrWhiteSpace(value)
                    ? string.Empty
                    : value.Trim();
                this.OnPropertyChanged(args: new PropertyChangedEventArgs(nameof(this.Value)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set only by the XElement constructor.
        /// </summary>
        internal bool IsBound { get; private set; }

        /// <summary>
        /// Has no change notification, so the view model reads it on demand.
        /// </summary>
        internal bool IsDirty { get; private set; }

        /// <summary>
        /// Read by the view model's DeleteCanExecute: preserved or bound rows block deletion of the
        /// whole selection.
        /// </summary>
        internal bool CanBeDeleted => !(this.IsPreserved || this.IsBound);

        /// <summary>
        /// Builds the element in the DP.dp namespace, named by Tag. XAttribute writes booleans as
        /// "true" or "false", a blank column name is derived again from the tag, and Value becomes
        /// the text content.
        /// </summary>
        public XElement ToXElement()
        {
            return new XElement(DP.dp                               + this.Tag,
                                new XAttribute(DP.track,            this.IsTracked),
                                new XAttribute(DP.dataColumnName,   ProduceDataColumnName(this.DataColumnName, this.Tag)),
                                new XAttribute(DP.outlineLevel,     this.IsGrouped ? 2 : 1),
                                new XAttribute(DP.includeInFileName, this.IncludeInFileName),
                                new XAttribute(DP.preserve,         this.IsPreserved),
                                new XAttribute(DP.scope,            string.IsNullOrEmpty(this.Scope) ? "Document" : this.Scope),
                                this.Value);
        }

        /// <summary>
        /// Returns the given name unless it is blank; otherwise the tag with its first character
        /// upper-cased by char.ToUpper.
        /// </summary>
        static string ProduceDataColumnName(string dataColumnName, string tag)
        {
            if (!string.IsNullOrWhiteSpace(dataColumnName))
            {
                return dataColumnName;
            }

            var sb = new StringBuilder();
            sb.Append(char.ToUpper(tag[0]));
            sb.Append(new string(tag.Skip(1).ToArray()));
            return sb.ToString();
        }

        /// <summary>
        /// Every setter reports its change through here, and each raise also sets IsDirty through
        /// the handler the constructors attach.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            this.PropertyChanged?.Invoke(this, args);
        }
    }
}
