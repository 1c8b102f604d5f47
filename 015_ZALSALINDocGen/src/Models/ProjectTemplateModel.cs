/*
 * Describes a project template as the root of the section, subsection, control and option tree
 * that Project.WizardTemplate holds. ProjectTemplateID and Sections are the only members kept by
 * serializers that honor IgnoreDataMember. A saved template therefore keeps its identity and its
 * tree of user inputs. Type, category, visibility, name, description, active flag and icon exist
 * only in memory.
 */
using ZALSALIN.DocGen.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZALSALIN.DocGen.Models
{
    public class ProjectTemplateModel : ViewModelBase
    {

        #region bindable properties

        private Guid _projectTemplateID;
        public Guid ProjectTemplateID
        {
            get { return _projectTemplateID; }
            set { SetProperty(ref _projectTemplateID, value, () => ProjectTemplateID); }
        }

        private string _type;
        [IgnoreDataMember]
        public string Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value, () => Type); }
        }

        private string _category;
        [IgnoreDataMember]
        public string Category
        {
            get { return _category; }
            set { SetProperty(ref _category, value, () => Category); }
        }

        /// <summary>
        /// IsVisible and IsActive are separate flags that start at false, and nothing here links
        /// one to the other.
        /// </summary>
        private bool _isVisible;
        [IgnoreDataMember]
        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value, () => IsVisible); ; }
        }

        private string _name;
        [IgnoreDataMember]
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, () => Name); }
        }

        private string _description;
        [IgnoreDataMember]
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value, () => Description); }
        }

        private bool _isActive;
        [IgnoreDataMember]
        public bool IsActive
        {
            get { return _isActive; }
            set { SetProperty(ref _isActive, value, () => IsActive); }
        }

        private Utility.Enumerators.IconType _iconType;
        [IgnoreDataMember]
        public Utility.Enumerators.IconType IconType
        {
            get { return _iconType; }
            set { SetProperty(ref _iconType, value, () => IconType); ; }
        }

        /// <summary>
        /// Sections is null until assigned. Order comes from each ProjectSection's SortOrder, which
        /// this list does not enforce.
        /// </summary>
        private List<ProjectSection> _sections;
        public List<ProjectSection> Sections
        {
            get { return _sections; }
            set { SetProperty(ref _sections, value, () => Sections); }
        }

        #endregion
    }
}
