// The sum and auto-fill items of the designer's cell popup menu.
using Microsoft.Office.Core;
using WelraTro.Framework;

namespace WelraTro.ReportDesigner
{
    public partial class DesignerAddIn
    {
        /// <summary>
        /// autoFill 0 makes a sum button tagged with the item's range. Other values use the tag "!"
        /// plus the number, so 2 gives "!2". Only 1 and 2 get the fill captions; any other value
        /// keeps the sum caption.
        /// </summary>
        private void CreateSumMenu(CommandBarPopup popup, SOLRODORRefItem item, int autoFill)
        {
            string tag = autoFill == 0 ? item.Range : "!" + autoFill;
            var button = (CommandBarButton)Globals.ThisAddIn.CreateControl(popup, MsoControlType.msoControlButton, tag);
            if (autoFill == 1)
                button.Caption = Resources.FillMeasureDown;
            else if (autoFill == 2)
                button.Caption = Resources.FillMeasureRight;
            else
                button.Caption = Resources.CreateSum + ": " + item.Range + (string.IsNullOrEmpty(item.Measure) ? string.Empty : " (" + item.Measure + ")");
            // Every variant shares one Click handler; only the tag and caption differ.
            button.Click += CreateSumClick;
        }
    }
}
