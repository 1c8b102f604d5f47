/*
 * Defines nineteen kinds of help document. Each has a Display attribute whose Name is a readable
 * label, such as "Reference(s)" for References, that code reading the attribute can show instead
 * of the identifier.
 */
using System.ComponentModel.DataAnnotations;
namespace ZALSALIN.DocGen.Utility.Enumerators
{


    public enum HelpDocumentType
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order, so BytheBook is 0 and AppInfo
        /// is 18. Inserting or reordering members shifts every later value.
        /// </summary>
        [Display(Name = "By the Book")] BytheBook,
        [Display(Name = "Instruction Extract")] InstructionExtract,
        [Display(Name = "JCIDS Extraction")] JCIDSExtraction,
        [Display(Name = "Manual Extraction")] ManualExtraction,
        [Display(Name = "Memo Extract")] MemoExtract,
        [Display(Name = "Reference Extract")] ReferenceExtract,
        [Display(Name = "Reference(s)")] References,
        [Display(Name = "Beyond the Manual")] BeyondtheManual,
        [Display(Name = "Beyond the Reference")] BeyondtheReference,
        [Display(Name = "Beyond Instruction")] BeyondtheInstruction,
        [Display(Name = "Beyond the Memo")] BeyondtheMemo,
        [Display(Name = "Expert Tips")] ExpertTips,
        [Display(Name = "Guidance")] Guidance,
        [Display(Name = "Helpful Hints")] HelpfulHints,
        [Display(Name = "Lessons Learned")] LessonsLearned,
        [Display(Name = "SME-Curated Help")] SMECuratedHelp,
        [Display(Name = "Tips from Experts")] TipsfromExperts,
        [Display(Name = "TTPs")] TTPs,
        [Display(Name = "App Information")] AppInfo


    }
}
