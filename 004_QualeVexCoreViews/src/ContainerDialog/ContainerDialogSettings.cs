using QualeVex.FileService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QualeVex.Core.Views.ContainerDialog
{
    /// <summary>
    /// Settings for the dialog that is used for configuring parameters for an AsiC container operation.
    /// </summary>
    public class ContainerDialogSettings
    {
        /// <summary>
        /// Gets or sets the title of the AsiC container dialog.
        /// </summary>
        public string Title { get; set; } = "Create Associated Signature Container (ASiC)";

        /// <summary>
        /// Gets or sets the <see cref="IFileServiceClient"/> used for content checking, if any.
        /// </summary>
        public IFileServiceClient TrackerFileServiceClient { get; set; }

        /// <summary>
        /// Gets or sets the header of the source group box.
        /// </summary>
        public string SourceGroupBoxHeader { get; set; } = "Documents to be Signed";

        /// <summary>
        /// Gets or sets the content of the items label.
        /// </summary>
        public string ItemInfoLabelContent { get; set; } = "Documents:";

        /// <summary>
        /// Gets or sets the name of the root item in the tree displaying the files or SharePoint documents to be signed.
        /// </summary>
        public string ItemInfoRootItemName { get; set; } = "[All documents in selected folder and its subfolders]";

        /// <summary>
        /// Gets a list of first characters that are excluded from the source documents list.
        /// </summary>
        public static readonly HashSet<char> ExcludedFirstChars = new HashSet<char> { '.', '_', '~' };

        /// <summary>
        /// Gets or sets the predicate that decides which files are included.
        /// </summary>
        public Func<IItemInfo, bool> FilePredicate { get; set; } = DoesNotStartWithExcludedFirstChar;

        /// <summary>
        /// Gets or sets the signature operation to be performed.
        /// </summary>
        public SignatureOperation SignatureOperation { get; set; }

        /// <summary>
        /// Determines whether the first character of an item info name does not begin with an excluded character.
        /// </summary>
        /// <param name="itemInfo">The item info to test on.</param>
        /// <returns>True if the item does not begin with an excluded char, otherwise false.</returns>
        public static bool DoesNotStartWithExcludedFirstChar(IItemInfo itemInfo)
        {
            // An empty name is excluded, and only the first character is tested. For example,
            // ".git", "_draft.docx" and "~temp.doc" are excluded, while "Report.pdf" is kept.
            // ExcludedFirstChars is one static set shared by every settings instance, so changing
            // it affects all dialogs. Assigning a different FilePredicate bypasses this check
            // entirely.
            return itemInfo.Name.Length > 0 && !ExcludedFirstChars.Contains(itemInfo.Name[0]);
        }
    }
}
