using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace lanviTor.Infrastructure {
  /// <summary>
  /// A list whose items are also found by a key taken from each item. Items whose key is null are
  /// kept in the list but cannot be found by key.
  /// </summary>
  public class GenericKeyedCollection<TKey, TItem> : KeyedCollection<TKey, TItem> {
    private readonly Func<TItem, TKey> keySelector;

    public GenericKeyedCollection(Func<TItem, TKey> keySelector, IEqualityComparer<TKey> comparer)
      : base(comparer) {
      this.keySelector = keySelector;
    }

    protected override TKey GetKeyForItem(TItem item) {
      return keySelector(item);
    }

    public bool TryGetValue(TKey key, out TItem item) {
      if (key != null && Dictionary != null)
        return Dictionary.TryGetValue(key, out item);

      item = default(TItem);
      return false;
    }

    /// <summary>
    /// Must be called while the item still returns its old key, before the key source changes.
    /// </summary>
    public void UpdateKey(TItem item, TKey newKey) {
      ChangeItemKey(item, newKey);
    }
  }
}
