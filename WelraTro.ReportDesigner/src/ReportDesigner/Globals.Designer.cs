namespace WelraTro.ReportDesigner
{
    using System;
    
    
    /// <summary>
    ///   Wraps objects that need to be exposed to VSTO code behind.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
    internal sealed partial class Globals
    {
        private Globals()
        {
        }
        
        internal static ThisAddIn ThisAddIn
        {
            get
            {
                return Globals._ThisAddIn;
            }
            set
            {
                if ((Globals._ThisAddIn == null))
                {
                    Globals._ThisAddIn = value;
                }
                else
                {
                    throw new System.NotSupportedException();
                }
            }
        }
        
        private static ThisAddIn _ThisAddIn;

        private static ThisRibbonCollection _ThisRibbonCollection;

        private static Microsoft.Office.Tools.Excel.ApplicationFactory _factory;
        
        internal static Microsoft.Office.Tools.Excel.ApplicationFactory Factory
        {
            get
            {
                return Globals._factory;
            }
            set
            {
                if ((Globals._factory == null))
                {
                    Globals._factory = value;
                }
                else
                {
                    throw new System.NotSupportedException();
                }
            }
        }
    
        public static DesignerAddIn GetDesignerAddIn(int hwnd)
        {
            return ThisAddIn.GetDesignerAddIn(hwnd);
        }

        public static ReportDesignerApplication GetDesignerApp(int hwnd)
        {
            return GetDesignerAddIn(hwnd).DesignerApp;
        }

        internal static ThisRibbonCollection Ribbons
        {
            get
            {
                if ((Globals._ThisRibbonCollection == null))
                {
                    Globals._ThisRibbonCollection = new ThisRibbonCollection(Globals._factory.GetRibbonFactory());
                }
                return Globals._ThisRibbonCollection;
            }
        }

        public static MainRibbon MainRibbon
        {
            get
            {
                return Ribbons.MainRibbon;
            }
        }
    }
}
