/*
 * Packs an ISerializationCallbacks object's state into one byte array stored under "data". During
 * SerializeState the object adds named entries, each written by BinaryFormatter as a key followed
 * by a value into a temporary stream. DeserializeState reads those pairs back into a dictionary,
 * after which the object fetches them through GetEntry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace AlsaVia
{
    [Serializable]
    class SafeSerializer
    {
        [Serializable]
        private class NullObject 
		{
		}
		
        private ISerializationCallbacks _obj;

        [NonSerialized]
        private MemoryStream stream;

        [NonSerialized]
        private Dictionary<string, object> entries;

        [NonSerialized]
        private BinaryFormatter formatter;
		
        public SafeSerializer(ISerializationCallbacks callbacks)
        {
            _obj = callbacks;
            Init();
        }
		
        public void SerializeState(ISerializationCallbacks callbacks, SerializationInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            _obj = callbacks;
            stream = new MemoryStream();
            ClearEntries();
            _obj.imethod_0(this);
            byte[] buffer = stream.ToArray();
            stream.SetLength(0L);
            stream = null;
            info.AddValue("data", buffer);
        }
		
        public void DeserializeState(SerializationInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // The non-serialized fields are null after deserialization, so Init recreates the
            // dictionary and formatter before any entry is read.
            Init();
            byte[] array = (byte[])info.GetValue("data", typeof(byte[]));
            ReadEntries(new MemoryStream(array, false));
            _obj.imethod_1(this);
            ClearEntries();
        }
		
        private void Init()
        {
            entries = new Dictionary<string, object>();
            formatter = new BinaryFormatter();
        }
		
        private void ClearEntries()
        {
            entries.Clear();
        }
		
        private void ReadEntries(Stream input)
        {
            while (input.Position < input.Length)
            {
                string text = (string)formatter.Deserialize(input);
                object value = formatter.Deserialize(input);
                entries.Add(text, value);
            }
        }
		
        /// <summary>
        /// Works only while SerializeState is running, because stream exists only then. The
        /// dictionary stores null here just to reject a repeated key, and a null value is replaced
        /// by a NullObject marker.
        /// </summary>
        public void AddEntry(string key, object value)
        {
            if (entries.ContainsKey(key))
            {
                throw new InvalidOperationException("Key already exists.");
            }
            if (value == null)
            {
                value = new NullObject();
            }
            entries.Add(key, null);
            formatter.Serialize(stream, key);
            formatter.Serialize(stream, value);
        }
		
        /// <summary>
        /// Maps the NullObject marker back to null. A missing key throws from the dictionary
        /// lookup, and a value not assignable to type throws InvalidOperationException.
        /// </summary>
        public object GetEntry(string key, Type type)
        {
            object obj = entries[key];
            if (obj is NullObject)
            {
                obj = null;
            }
            if (obj != null && !type.IsAssignableFrom(obj.GetType()))
            {
                throw new InvalidOperationException("Unexpected type.");
            }
            return obj;
        }
    }
}
