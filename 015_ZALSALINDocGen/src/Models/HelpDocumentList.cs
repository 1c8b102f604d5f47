/*
 * Wraps the help document list in a single object with one property.
 */
using System.Collections.Generic;

namespace ZALSALIN.DocGen.Models
{
    public class HelpDocumentList
    {
        public List<HelpDocument> HelpDocuments { get; set; }
    }
}
