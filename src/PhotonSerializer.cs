/*
 * Registers quest and battle data types with Photon as custom RPC types, converting them to bytes
 * with BinaryFormatter and back. On receipt, a SerializationBinder resolves each type name and
 * throws SerializationException for any type outside its allowed set, so DeserializeData fails
 * instead of returning the object.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public static class PhotonSerializer
{
    public static void Register()
    {
        //ネットデータに登録したい型を指定して
        //ネットデータ上で一意の文字を指定して
        //PhotonSerializer.RegistDataのところで固めて登録
        RegistData(typeof(DungeonMultiData.StageData),          'S');
        RegistData(typeof(DungeonMultiData.CharaStatus),        'C');
        RegistData(typeof(DungeonMultiData.EnemyStatus),        'E');
        RegistData(typeof(BattleControl.PhotonTurnData),        'T');
        RegistData(typeof(BattleControl.PhotonTurnBuffData),    'D');
    }

    private static void RegistData(System.Type type, char ch)
    {
        // The char is cast to the byte Photon uses as the type code, and the two static methods
        // below are passed in as the converters.
        ExitGames.Client.Photon.PhotonPeer.RegisterType(type, (byte)ch, SerializeData, DeserializeData);
    }

    private static byte[] SerializeData(object customObject)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            // Format to Binary
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, customObject);
            return stream.ToArray();
        }
    }

    private static object DeserializeData(byte[] bytes)
    {
        using (MemoryStream stream = new MemoryStream(bytes))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            // The binder is attached before Deserialize, so every type named in the stream,
            // including nested field types, passes through BindToType.
            formatter.Binder = new AllowedTypeBinder();
            return formatter.Deserialize(stream);
        }
    }

    // 受信データはアプリ自身の型と基本的な型のみ復元する
    private sealed class AllowedTypeBinder : SerializationBinder
    {
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            // An unresolvable name yields null here instead of an exception, and is then rejected
            // like any type that is not allowed.
            System.Type type = System.Type.GetType(typeName + ", " + assemblyName, false);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("PhotonSerializer: type not allowed " + typeName);
            }
            return type;
        }

        private static bool IsAllowed(System.Type type)
        {
            // Arrays are judged by their element type, and generics by every type argument and
            // then by their open definition; for example List<int> passes because int is primitive
            // and List<> is in System.Collections.Generic of the core library. Delegate types are
            // refused.
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (typeof(System.Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.IsGenericType)
            {
                foreach (System.Type arg in type.GetGenericArguments())
                {
                    if (!IsAllowed(arg))
                    {
                        return false;
                    }
                }
                type = type.GetGenericTypeDefinition();
            }
            if (type.Assembly == typeof(PhotonSerializer).Assembly)
            {
                return true;
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(System.DateTime) || type == typeof(System.Nullable<>)
                || (type.IsValueType && type.Namespace == "UnityEngine")
                || (type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic");
        }
    }
}
