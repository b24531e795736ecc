/*
 * Lets Unity save a string-to-string dictionary on a component. Before serialization the
 * dictionary is copied into two parallel serialized lists, and after deserialization it is rebuilt
 * from them.
 */
using System.Collections.Generic;
using UnityEngine;

public class SerializableDictionary : MonoBehaviour, ISerializationCallbackReceiver
{

    [SerializeField]
    private List<string> keys = new List<string>();
    [SerializeField]
    private List<string> values = new List<string>();

    public Dictionary<string, string> dictionary = new Dictionary<string, string>();

    // save the dictionary to lists
    public void OnBeforeSerialize()
    {
        keys.Clear();
        values.Clear();
        foreach (KeyValuePair<string, string> kvp in dictionary)
        {
            keys.Add(kvp.Key);
            values.Add(kvp.Value);
        }
    }

    // load dictionary from lists
    public void OnAfterDeserialize()
    {
        dictionary.Clear();

        // Pairs entries only up to the shorter list's length, and a repeated key makes
        // Dictionary.Add throw.
        for (int i = 0; i != Mathf.Min(keys.Count, values.Count); i++)
        {
            dictionary.Add(keys[i], values[i]);
        }
    }
}
