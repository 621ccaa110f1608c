// Standard message boxes (error, question, info, warning) with the product title.
using System.Windows.Forms;

namespace WelraTro.Toolkit.Forms
{
    /// <summary>
    /// Every public method passes to Show with a fixed icon for its kind. Only InfoBox(text, title)
    /// can pass its own title; the rest pass null.
    /// </summary>
    public static class MsgBox
    {
        private static string Title
        {
            // Forms.InfoBox is written out because inside this class the bare name InfoBox refers
            // to the InfoBox methods. When that type has no default title, the assembly's product
            // name is used.
            get { return Forms.InfoBox.DefaultTitle ?? AssemblyUtils.AssemblyProduct; }
        }

        public static DialogResult ErrorBox(string text)
        {
            return ErrorBox(null, text);
        }

        public static DialogResult ErrorBox(IWin32Window owner, string text)
        {
            return Show(owner, text, null, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Button1 stays the default, so with YesNo pressing Enter answers Yes.
        /// </summary>
        public static DialogResult QuestionBox(string text, MessageBoxButtons buttons = MessageBoxButtons.YesNo, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return QuestionBox(null, text, buttons, defaultButton);
        }

        public static DialogResult QuestionBox(IWin32Window owner, string text, MessageBoxButtons buttons = MessageBoxButtons.YesNo, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return Show(owner, text, null, buttons, MessageBoxIcon.Question, defaultButton);
        }

        public static DialogResult InfoBox(string text, string title = null)
        {
            return Show(null, text, title, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult InfoBox(IWin32Window owner, string text)
        {
            return Show(owner, text, null, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult WarningBox(IWin32Window owner, string text)
        {
            return Show(owner, text, null, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// This works like QuestionBox but with the warning icon, and Button1 is always the
        /// default.
        /// </summary>
        public static DialogResult WarningQuestionBox(IWin32Window owner, string text, MessageBoxButtons buttons = MessageBoxButtons.YesNo)
        {
            return Show(owner, text, null, buttons, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        }

        private static DialogResult Show(IWin32Window owner, string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            // Title is read on each call, so a change to InfoBox.DefaultTitle shows up in the next
            // box.
            return MessageBox.Show(owner, text, title ?? Title, buttons, icon, defaultButton);
        }
    }
}
