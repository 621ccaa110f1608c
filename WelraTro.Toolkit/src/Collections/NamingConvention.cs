/*
 * Hands out names that are unique within a set seeded from existing names; each name returned by
 * MakeUnique is recorded so later calls avoid it.
 */
using System.Collections.Generic;

namespace WelraTro.Toolkit.Collections
{
  public class NamingConvention
  {
    private readonly ICollection<string> _existingNames;

    public NamingConvention(IEnumerable<string> existingNames = null)
    {
      _existingNames = existingNames == null
        ? new HashSet<string>()
        : new HashSet<string>(existingNames);
    }

    public bool Contains(string name)
    {
      return _existingNames.Contains(name);
    }

    public string MakeUnique(string name)
    {
      if (!_existingNames.Contains(name))
      {
        _existingNames.Add(name);
        return name;
      }

      // Suffixes count up from 1: if "Report" and "Report (1)" are taken, the result is "Report
      // (2)".
      int seqno = 1;
      string uniqueName;
      do
      {
        uniqueName = name + $" ({seqno++})";
      } while (_existingNames.Contains(uniqueName));
      _existingNames.Add(uniqueName);
      return uniqueName;
    }
  }
}
