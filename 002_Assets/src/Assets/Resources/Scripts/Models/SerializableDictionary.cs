/*
 * Keeps a dictionary in two parallel arrays that Unity can serialize, and rebuilds the runtime
 * Dictionary from those arrays on first access. Add, the indexer setter, Clear and a successful
 * Remove each rewrite both arrays from the dictionary, so the arrays mirror it after every change
 * made through this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class SerializableDictionary<TKey, TValue> : IEnumerable, IEnumerable<KeyValuePair<TKey,TValue>> {
    [SerializeField]
    private TKey[] _keys = new TKey[0];
    [SerializeField]
    private TValue[] _values = new TValue[0];


    /// <summary>
    /// Not serialized, so it is null after deserialization, and the _dict getter then rebuilds it
    /// with Refresh.
    /// </summary>
    [NonSerialized]
    private Dictionary<TKey,TValue> __hidden_dict;
    protected Dictionary<TKey, TValue> _dict {
        get {
            if (__hidden_dict == null) {
                Refresh();
            }
            return __hidden_dict;
        }
    }

	public SerializableDictionary() {
	}

    IEnumerator IEnumerable.GetEnumerator () {
        return GetEnumerator();
    }

    public int Count {
        get {
            return this._dict.Count;
        }
    }
	/// <summary>
	/// Reading a missing key throws KeyNotFoundException; setting a key adds or overwrites it.
	/// </summary>
	public TValue this[TKey key] {
		get {
			return _dict[key];
		}
		set {
		    Add( key, value );
		}
	}
	public List<TKey> Keys {
		get {
			return new List<TKey>(_dict.Keys);
		}
	}
	public List<TValue> Values {
		get {
			return new List<TValue>(_dict.Values);
		}
	}

	public void Add(TKey key, TValue value) {
	    _dict[key] = value;

        this.FixPairList();
	}

    public void Clear() {
        _dict.Clear();

        this.FixPairList();
    }
	public bool Remove(TKey key) {
        if (_dict.Remove(key)) {
    		this.FixPairList();
            return true;
        }
        else {
            return false;
        }
    }

    public bool ContainsKey(TKey key) {
        return _dict.ContainsKey(key);
    }
    public bool TryGetValue(TKey key, out TValue value) {
        return _dict.TryGetValue(key, out value);
    }
	
	public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() {
		return _dict.GetEnumerator();
	}

    /// <summary>
    /// A key repeated in _keys keeps its last value, and _values must be at least as long as _keys.
    /// </summary>
    public void Refresh() {
        this.__hidden_dict = new Dictionary<TKey, TValue>();

        for (int i = 0; i < _keys.Length; ++i) {
            this.__hidden_dict[_keys[i]] = _values[i];
        }
    }

    /// <summary>
    /// Keys and Values of one Dictionary enumerate in matching order, so _keys[i] pairs with
    /// _values[i].
    /// </summary>
    void FixPairList() {
        _keys = new List<TKey>(_dict.Keys).ToArray();
        _values = new List<TValue>(_dict.Values).ToArray();
    }
}
