/*
 * Deep-copies an object by serializing it with BinaryFormatter into a memory stream, rewinding and
 * deserializing a new instance; Clone is an extension that forwards to CloneObject.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Serialization;
using Object = System.Object;

public static class ObjectCloner
{
    public static T Clone<T>(this T _source)
    {
        return CloneObject(_source);
    }

    // Deep clone
    public static T CloneObject<T>(T _source)
    {
        if (_source == null)
        {
            Debug.LogError("Null _source!");
            return default(T);
        }

        // The check uses the static type T, so an object passed as an interface or
        // non-serializable base type is rejected; null and rejected input both log and return
        // default.
        if (!typeof(T).IsSerializable)
        {
            Debug.LogError($"{typeof(T).ToString()} is not serializable!");
            return default(T);
        }

        if (ReferenceEquals(_source, null))
        {
            return default(T);
        }

        var hObjFormatter = new BinaryFormatter();

        using (Stream tMemoryStream = new MemoryStream())
        {
            hObjFormatter.Serialize(tMemoryStream, _source);
            tMemoryStream.Seek(0, SeekOrigin.Begin);
            return (T) hObjFormatter.Deserialize(tMemoryStream);
        }
    }
}
