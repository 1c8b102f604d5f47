/*
 * Holds one tab of the dialog: its header, the XName of the element that wraps its rows, and the
 * grid view model for those rows. The setters notify only on real change, and GetXElement puts the
 * rows' elements, in grid order, under Name.
 */
using System.Xml.Linq;
using GalaSoft.MvvmLight;

namespace QualeVex.Core.Views.DocPropertiesDialog
{
    internal class TabItemViewModel : ViewModelBase
    {
        string _header;
        XName _name;
        CustomXmlElementsViewModel _customXmlElementsViewModel;

        public string Header
        {
            get => this._header;
            set
            {
                // string.Equals compares ordinally, so a change in letter case counts as a change.
                if (string.Equals(this._header, value))
                {
                    return;
                }

                this._header = value;
                this.RaisePropertyChanged();
            }
        }

        public XName Name
        {
            get => this._name;
            set
            {
                if (this._name == value)
                {
                    return;
                }

                this._name = value;
                this.RaisePropertyChanged();
            }
        }

        public CustomXmlElementsViewModel CustomXmlElementsViewModel
        {
            get => this._customXmlElementsViewModel;
            set
            {
                if (Equals(this._customXmlElementsViewModel, value))
                {
                    return;
                }

                this._customXmlElementsViewModel = value;
                this.RaisePropertyChanged();
            }
        }

        public XElement GetXElement()
        {
            // With no grid view model, the null content is ignored and an empty element named Name
            // is returned.
            return new XElement(this.Name, this.CustomXmlElementsViewModel?.GetXElements());
        }
    }
}
