/*
 * Restricts BinaryFormatter reads to four program types, matching each incoming type name against
 * their full names while ignoring the assembly name; any other name aborts deserialization with a
 * SerializationException.
 */
using System;
using System.Runtime.Serialization;

namespace TordaTia
{
    internal sealed class AllowedTypesBinder : SerializationBinder
    {
        static readonly Type[] allowed = { typeof(Config), typeof(AlphaFile), typeof(CryptFile), typeof(Image) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (Type type in allowed)
            {
                if (type.FullName == typeName)
                    return type;
            }
            throw new SerializationException("Unexpected type in file: " + typeName);
        }
    }
}
