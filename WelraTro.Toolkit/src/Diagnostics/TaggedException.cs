/*
 * An exception that carries a list of string tags alongside its message and inner exception. The
 * tags constructor copies each given tag into the list, and the serialization constructor restores
 * only the base exception data, leaving Tags empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WelraTro.Toolkit.Diagnostics
{
  [Serializable]
  public class TaggedException : Exception
  {
    public IList<string> Tags { get; set; } = new List<string>();

    public TaggedException() { }

    public TaggedException(string message) : base(message) { }

    public TaggedException(string message, Exception inner) : base(message, inner) { }

    public TaggedException(string message, Exception inner, IEnumerable<string> tags) : base(message, inner)
    {
      foreach (var tag in tags)
      {
        Tags.Add(tag);
      }
    }

    protected TaggedException(SerializationInfo info, 
                       StreamingContext context) : base(info, context) { }
  }
}
