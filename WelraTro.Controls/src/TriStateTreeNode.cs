/*
 * A TreeNode built from display text that also carries a settable UpdateMode.
 */
using System.Windows.Forms;
namespace WelraTro.Controls
{
   public  class TriStateTreeNode : TreeNode
    {
        public TriStateTreeNode(string name):base(name)
        {
            
        }

       

        public UpdateMode UpdateMode { get; set; } 
    }
}
