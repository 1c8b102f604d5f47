using ZALSALIN.DocGen.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZALSALIN.DocGen.Models
{
    /// <summary>
    /// A template as stored in TemplateJSON/&lt;Type&gt;.json: its metadata and the section, subsection and control tree that projects are made from.
    /// </summary>
    public class TemplateModel : ViewModelBase
    {
        #region bindable properties

        private Guid _templateID;
        public Guid TemplateID
        {
            get { return _templateID; }
            set { SetProperty(ref _templateID, value, () => TemplateID); }
        }

        private string _type;
        public string Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value, () => Type); }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, () => Name); }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value, () => Description); }
        }

        private string _category;
        public string Category
        {
            get { return _category; }
            set { SetProperty(ref _category, value, () => Category); }
        }

        private bool _isActive;
        public bool IsActive
        {
            get { return _isActive; }
            set { SetProperty(ref _isActive, value, () => IsActive); }
        }

        private bool _isVisible;
        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value, () => IsVisible); }
        }

        private Utility.Enumerators.IconType _iconType;
        public Utility.Enumerators.IconType IconType
        {
            get { return _iconType; }
            set { SetProperty(ref _iconType, value, () => IconType); }
        }

        private List<Section> _sections;
        public List<Section> Sections
        {
            get { return _sections; }
            set { SetProperty(ref _sections, value, () => Sections); }
        }

        #endregion
    }
}
