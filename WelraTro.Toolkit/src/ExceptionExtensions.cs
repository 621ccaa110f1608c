using System;

namespace WelraTro.Toolkit {
  /// <summary>
  /// Extension to aggregate exceptions created by the task-based programming model to have a FindExceptionOfType operator
  /// </summary>
  public static class ExceptionExtensions {
    /// <summary>
    /// Handle AggregateExceptions produced by the task-based asynchronous programming model 
    /// (http://msdn.microsoft.com/en-us/library/dd235714.aspx) by treating them as multiple 
    /// exceptions of the inner exception type instead of a single exception of the AggregateException type. 
    /// </summary>
    /// <remarks>
    /// A AggregateException is thrown by the task-based programming model if any exception is encountered 
    /// during the execution of a task. This method allows you to filter exceptions in an 
    /// AggregateExceptions as if it is effectively multiple exceptions of the inner type. 
    /// </remarks>
    /// <typeparam name="T">The exception type to search for if any inner exceptions are thrown</typeparam>
    /// <param name="ex">The exception that was thrown</param>
    /// <returns>true if executed inner exceptions are of the specific inner type or false if all were not found.</returns>
    public static Boolean InnerExceptionOfTypeExists<T>(this Exception ex) {
      // A null ex falls through every check and returns false.
      if (ex is T) return true;
      var ae = ex as AggregateException;
      if (ae != null) {
        foreach (Exception e in ae.InnerExceptions) {
          // Each inner exception is searched with its own inner chain, and the first match ends
          // the search.
          if (e.InnerExceptionOfTypeExists<T>() == true) return true;
        }
      }
      // Dig down into the inner exception.
      if (ex?.InnerException != null) {
        return ex.InnerException.InnerExceptionOfTypeExists<T>();
      }
      return false;
    }

    /// <summary>
    /// Checks recursively all inner exceptions to find a specific inner exception type
    /// </summary>
    /// <typeparam name="TEx">The exception type to search for if any inner exceptions are thrown</typeparam>
    /// <param name="ex">The source exception instance (base exception)</param>
    /// <returns>Any of the inner exception types is of the specific type</returns>
    public static TEx FindExceptionOfType<TEx>(this Exception ex) where TEx : Exception {
      // Depth-first search returning the first match in InnerExceptions order, or null when none
      // matches or ex is null.
      if (ex is TEx) return (TEx)ex;
      var ae = ex as AggregateException;
      if (ae != null) {
        foreach (var e in ae.InnerExceptions) {
          var iex = e.FindExceptionOfType<TEx>();
          if (iex != null) return (TEx)iex;
        }
      }
      // Dig down into the inner exception.
      return ex?.InnerException?.FindExceptionOfType<TEx>();
    }

    /// <summary>
    /// Digs down into the inner exceptions to the base one.
    /// </summary>
    /// <param name="ex">The source exception instance (base exception)</param>
    public static Exception ExtractInnerException(this Exception ex) {
      while (ex is AggregateException) ex = ex.InnerException;
      // Only AggregateException layers are unwrapped. An aggregate with no inner exception yields
      // null.
      return ex;
    }
  }
}
