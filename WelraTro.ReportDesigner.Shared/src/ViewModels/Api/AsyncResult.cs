/*
 * The outcome of an asynchronous call, holding a result, an error and a cancel flag, all fixed at
 * construction.
 */
using System;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
   public class AsyncResult<T>
   {
      public AsyncResult(T result, Exception error, bool cancelled)
      {
         this.Result = result;
         this.Error = error;
         this.Cancelled = cancelled;
      }

      /// <summary>
      /// Both conditions must hold, so a cancelled call with no error still counts as unsuccessful.
      /// </summary>
      public bool Success { get => !this.Cancelled && this.Error == null; }
      public bool Cancelled { get; private set; }
      public Exception Error { get; private set; }
      public T Result { get; private set; }
      
   }
}
