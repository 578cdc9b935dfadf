using System.CodeDom.Compiler;
using System.Diagnostics;

namespace Symenex.DocumentAnalysis.AddIn
{
    [DebuggerNonUserCode()]
    [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        private static Microsoft.Office.Tools.Word.ApplicationFactory _factory;

        internal static ThisAddIn ThisAddIn
        {
            get
            {
                return global::Symenex.DocumentAnalysis.AddIn.Globals._ThisAddIn;
            }
            set
            {
                if ((global::Symenex.DocumentAnalysis.AddIn.Globals._ThisAddIn == null))
                {
                    global::Symenex.DocumentAnalysis.AddIn.Globals._ThisAddIn = value;
                }
                else
                {
                    throw new System.NotSupportedException();
                }
            }
        }

        internal static Microsoft.Office.Tools.Word.ApplicationFactory Factory
        {
            get
            {
                return global::Symenex.DocumentAnalysis.AddIn.Globals._factory;
            }
            set
            {
                if ((global::Symenex.DocumentAnalysis.AddIn.Globals._factory == null))
                {
                    global::Symenex.DocumentAnalysis.AddIn.Globals._factory = value;
                }
                else
                {
                    throw new System.NotSupportedException();
                }
            }
        }

        internal static ThisRibbonCollection Ribbons
        {
            get
            {
                if ((global::Symenex.DocumentAnalysis.AddIn.Globals._ThisRibbonCollection == null))
                {
                    global::Symenex.DocumentAnalysis.AddIn.Globals._ThisRibbonCollection = new ThisRibbonCollection(global::Symenex.DocumentAnalysis.AddIn.Globals._factory.GetRibbonFactory());
                }
                return global::Symenex.DocumentAnalysis.AddIn.Globals._ThisRibbonCollection;
            }
        }
    }
}
