// Stand-in for the Photon client library (ExitGames.Client.Photon): the Hashtable of properties
// (a missing key reads as null) and PhotonPeer's table of custom types registered for serialization.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public delegate byte[] SerializeMethod(object customObject);
    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        internal Hashtable(IDictionary<object, object> source) : base(source) { }

        public new object this[object key]
        {
            get { object value; return TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }
    }

    public class PhotonPeer
    {
        internal class CustomType
        {
            public Type type; public byte code; public SerializeMethod serialize; public DeserializeMethod deserialize;
        }

        internal static readonly List<CustomType> customTypes = new List<CustomType>();

        /// <summary>Keeps a custom type's code and (de)serializers; false when the type or the code is taken already.</summary>
        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            // Unity's runtime lets the scripts' serializers use BinaryFormatter (PhotonSerializer); .NET needs this switch for it.
            AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
            if (customType == null || customTypes.Exists(t => t.type == customType || t.code == code)) return false;
            customTypes.Add(new CustomType { type = customType, code = code, serialize = serializeMethod, deserialize = constructor });
            return true;
        }
    }
}
