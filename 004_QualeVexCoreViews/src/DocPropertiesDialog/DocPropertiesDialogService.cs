/*
 * Shows the document-properties dialog modally, in either select or edit mode, and turns what the
 * user did back into XML. Each call builds a view model with three tabs: general, tabular form and
 * template. Each tab lists the leaf elements found under the matching section of the given
 * properties XML. Each element is paired with the same-named element from the standard properties
 * that were captured at construction. If the dialog is cancelled, the caller gets an empty list or
 * the unchanged input. Otherwise select mode returns matching elements from the input, and edit
 * mode builds a new properties root from the tabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;
using System.Xml.Linq;
using QualeVex.OpenXml.DocProperties;

namespace QualeVex.Core.Views.DocPropertiesDialog
{
    internal class DocPropertiesDialogService : IDocPropertiesDialogService
    {
        /// <summary>
        /// The standard properties root is read once from the provider. Its sections are looked up
        /// by the same names as the document's sections.
        /// </summary>
        private readonly XElement _standardDocProperties;

        public DocPropertiesDialogService(IStandardDocPropertiesProvider standardDocPropertiesProvider)
        {
            if (standardDocPropertiesProvider is null) throw new ArgumentNullException(nameof(standardDocPropertiesProvider));
            _standardDocProperties = standardDocPropertiesProvider.StandardDocProperties;
        }

        public IList<XElement> SelectDocumentProperties(XElement docProperties)
        {
            if (docProperties is null) throw new ArgumentNullException(nameof(docProperties));
            // Select mode passes an empty bound-tag list, so no listed element is flagged as
            // bound.
            var window = HostedApplication.CreateChildWindow(() => CreateView(DocPropertiesDialogMode.Select, docProperties, new List<string>()));
            window.ShowDialog();
            if (!window.ViewModel.DialogResult)
                return new List<XElement>();
            var tags = window.ViewModel.SelectedCustomXmlElements.Select(e => e.Tag).ToList();
            // Matching uses local names across all descendants of every section. For example, if
            // "Title" is selected, every element with local name Title anywhere in the input is
            // returned, even when there are several.
            return docProperties.Descendants().Where(d => tags.Contains(d.Name.LocalName)).ToList();
        }

        public XElement EditDocumentProperties(XElement docProperties, IReadOnlyCollection<string> boundTags)
        {
            if (docProperties is null) throw new ArgumentNullException(nameof(docProperties));
            if (boundTags is null) throw new ArgumentNullException(nameof(boundTags));
            var window = HostedApplication.CreateChildWindow(() => CreateView(DocPropertiesDialogMode.Edit, docProperties, boundTags));
            window.ShowDialog();
            // On cancel, the caller gets back the same instance it passed in, untouched.
            if (!window.ViewModel.DialogResult)
                return docProperties;
            // The result comes only from the view model's tab state, not from the input XML.
            return CreateDocProperties(window.ViewModel.TabItems);
        }

        private static XElement CreateDocProperties(IEnumerable<TabItemViewModel> tabItems)
        {
            // The new root declares the DP namespace and gets one child per tab, in tab order:
            // whatever that tab's GetXElement returns.
            return new XElement(DP.docProperties, DP.xmlns_dp,
                from tabItem in tabItems
                select tabItem.GetXElement());
        }

        /// <summary>
        /// Runs inside the child-window factory. Setting DataContext is what makes the dialog's
        /// ViewModel property resolve to this view model.
        /// </summary>
        private DocPropertiesDialog CreateView(DocPropertiesDialogMode mode, XElement docProperties, IReadOnlyCollection<string> boundTags)
        {
            var viewModel = new DocPropertiesDialogViewModel(mode,
                new List<TabItemViewModel>
                {
                    new TabItemViewModel
                    {
                        Header = "General Properties", Name = DP.titlePageProperties,
                        CustomXmlElementsViewModel = new CustomXmlElementsViewModel(mode, 
                            GetCustomXmlElements(docProperties, _standardDocProperties, DP.titlePageProperties, boundTags))
                    },
                    new TabItemViewModel
                    {
                        Header = "Tabular Form Properties", Name = DP.tabularFormProperties,
                        CustomXmlElementsViewModel = new CustomXmlElementsViewModel(mode, 
                            GetCustomXmlElements(docProperties, _standardDocProperties, DP.tabularFormProperties, boundTags))
                    },
                    new TabItemViewModel
                    {
                        Header = "Template Properties", Name = DP.templateProperties,
                        CustomXmlElementsViewModel = new CustomXmlElementsViewModel(mode,
                            GetCustomXmlElements(docProperties, _standardDocProperties, DP.templateProperties, boundTags))
                    }
                });
            return new DocPropertiesDialog { DataContext = viewModel };
        }

        private static IEnumerable<CustomXmlElement> GetCustomXmlElements(XElement docProperties, XElement standardDocProperties, XName name, IReadOnlyCollection<string> boundTags)
        {
            // Each section is looked up as a direct child of both roots. The standard root may
            // lack the section, in which case the standard side is null.
            return GetCustomXmlElements(docProperties.Element(name), standardDocProperties.Element(name), boundTags);
        }

        /// <summary>
        /// Only leaf elements (those without child elements) at any depth are listed, so container
        /// elements are skipped. Each leaf is paired with the first same-named direct child of the
        /// standard section, or null if none exists. It is flagged bound when its local name is in
        /// boundTags. The query is deferred and runs only when enumerated.
        /// </summary>
        private static IEnumerable<CustomXmlElement> GetCustomXmlElements(XElement root, XElement standardRoot, IReadOnlyCollection<string> boundTags)
        {
            // If the document lacks this section, the tab is simply empty.
            if (root is null)
                return Enumerable.Empty<CustomXmlElement>();
            var elements =
                from element in root.Descendants()
                where !element.HasElements
                select new CustomXmlElement(element,
                    standardRoot?.Elements(element.Name).FirstOrDefault(),
                    boundTags.Contains(element.Name.LocalName));
            return elements;
        }
    }
}
