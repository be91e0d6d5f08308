/*
 * Keeps a dictionary for lookup and a key list for insertion order; index-based members go through
 * the list, and key-based members go through the dictionary. Setting by key appends only new keys.
 * Setting by index replaces the value but keeps the order. Add calls Dictionary.Add first, so a
 * duplicate key throws before the list changes. Remove, IndexOf and Values walk the key list
 * linearly, and Values builds a new list on each call.
 */
using System.Collections.Generic;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Extension;

public class OrderedDictionary<Key,Value>
{
    private Dictionary<Key, Value> _dicco;
    private List<Key> _keys;

    public OrderedDictionary()
    {
        _keys = new List<Key>();
        // A new List's Capacity is 0, so this is the same as an unsized dictionary.
        _dicco = new Dictionary<Key, Value>(_keys.Capacity);
    }
    public OrderedDictionary(int capacity)
    {
        _dicco = new Dictionary<Key, Value>(capacity);
        _keys = new List<Key>(capacity);
    }


    public Value this[Key key]
    {
        get => _dicco[key];
        set
        {
            if (! _dicco.ContainsKey(key))
            {
                _keys.Add(key);
            }

            _dicco[key] = value;
        }
    }

    public Value this[int index]
    {
        get
        {
            var key = _keys[index];
            return _dicco[key];
        }
        set
        {
            var key = _keys[index];
            _dicco[key] = value;
        }
    }

    public IList<Key> Keys => _keys.AsReadOnly();

    public ICollection<Value> Values => _keys.ConvertAll(k => _dicco[k]).AsReadOnly();

    public int Count => _dicco.Count;


    public int IndexOf(Key key)
    {
        return _keys.IndexOf(key);
    }
    public void RemoveAt(int index)
    {
        var key = _keys[index];
        _keys.RemoveAt(index);
        _dicco.Remove(key);
    }

    public bool ContainsKey(Key key)
    {
        return _dicco.ContainsKey(key);
    }

    public bool TryGetValue(Key key, out Value value)
    {
        return _dicco.TryGetValue(key,out value);

    }
    public int Add(Key key, Value value)
    {
        _dicco.Add(key, value);
        _keys.Add(key);
        // The new key is last in the list, so Count - 1 is its index.
        return Count - 1;
    }

    public bool Remove(Key key)
    {
        var r1 = _dicco.Remove(key);
        var r2 = _keys.Remove(key);
        // True only when the key was in both collections.
        return r1 && r2;
    }

    public void Clear()
    {
        _dicco.Clear();
        _keys.Clear();
    }
}
