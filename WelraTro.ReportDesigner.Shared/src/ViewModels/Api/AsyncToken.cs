/*
 * An empty class with no members; instances differ only by reference.
 */
namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
   public class AsyncToken
   {
      
   }
}
