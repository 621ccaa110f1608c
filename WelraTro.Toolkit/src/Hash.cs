/*
 * Folds a sequence of keys into one 32-bit code. Each key becomes an Int32 through ItemHash, where
 * null and DBNull give a fixed value and strings can be lowercased first. That Int32 is mixed into
 * an unsigned accumulator that starts from a fixed seed. Each mixing step adds the avalanched key,
 * then adds the accumulator shifted left 10 and xors it with itself shifted right 6, so the order
 * of the keys changes the result.
 */
using System;
using System.Collections;

namespace WelraTro.Toolkit {
  /// <summary>
  /// Implements the Jenkin Hash algorithm.
  /// </summary>
  public static class Hash {
    public static Int32 GetCode(string text) {
      // The byte array binds to the IEnumerable overload, so each byte's own hash code is mixed
      // in, one step per byte.
      return GetCode(System.Text.Encoding.Unicode.GetBytes(text), false);
    }

    public static Int32 GetCode(params string[] keys) {
      var h = (UInt32)_hash;
      foreach (var item in keys) AddToHash(ref h, ItemHash(item));
      return unchecked((Int32)h);
    }

    public static Int32 GetCode(params object[] keys) {
      return GetCode(keys, false);
    }

    /// <param name="keys">Objects to use for hash code generation.</param>
    /// <param name="ignoreCase">Whether ignore case for string hash code calculation.</param>
    /// <returns>Hash value corresponding to the keys.</returns>
    public static Int32 GetCode(IEnumerable keys, Boolean ignoreCase = false) {
      var h = (UInt32)_hash;
      foreach (var item in keys) {
        AddToHash(ref h, ItemHash(item, ignoreCase));
      }
      // The unchecked cast keeps the bits, so accumulators above Int32.MaxValue come out as
      // negative codes.
      return unchecked((Int32)h);
    }

    public static Int32 ItemHash(object item, Boolean ignoreCase) {
      return item == null || item == DBNull.Value ? _nullHash : (ignoreCase && (item is String) ? ((String)item).ToLowerInvariant() : item).GetHashCode();
    }

    public static Int32 ItemHash(String item) {
      return item != null ? item.GetHashCode() : _nullHash;
    }

    #region Private Section
    private const Int32 _hash = 234567;

    private const Int32 _nullHash = 1234;

    private static void AddToHash(ref UInt32 h, Object data) {
      if (data == null) {
        AddToHash(ref h, _nullHash);
      } else if (data is IEnumerable) {
        AddToHash(ref h, (IEnumerable)data);
      } else {
        AddToHash(ref h, data.GetHashCode());
      }
    }

    private static void AddToHash(ref UInt32 h, IEnumerable data) {
      foreach (var item in data) AddToHash(ref h, item);
    }

    private static void AddToHash(ref UInt32 h, Int32 data) {
      h = h + Avalanche((UInt32)data);
      h = h + (h << 10);
      h = h ^ (h >> 6);
    }

    /// <summary>
    /// Worked example: for 1 the first step gives 9, the xor leaves 9 because 9 &gt;&gt; 11 is 0,
    /// and the last step gives 9 + 294912 = 294921.
    /// </summary>
    private static UInt32 Avalanche(UInt32 h) {
      h += (h << 3);
      h ^= (h >> 11);
      h += (h << 15);
      return h;
    }
    #endregion

  }
}
