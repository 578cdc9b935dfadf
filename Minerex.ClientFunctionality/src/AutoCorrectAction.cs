/*
 * Document-update action that only forwards its CheckCiteFormat to the base class.
 */
using Microsoft.Office.Interop.Word;

namespace Minerex.ClientFunctionality
{
    public class AutoCorrectAction : BaseDocumentUpdateAction
    {
        public AutoCorrectAction(CheckCiteFormat CCF) : base(CCF)
        {

        }
    }
}
