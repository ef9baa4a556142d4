using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;

namespace Windows8Accelerator.Core.Xaml.Storage
{
    public enum ObjectPersisterFormat
    {
        /// <summary>
        /// Binary XML written by DataContractSerializer.
        /// </summary>
        Binary,
    }

    public static class ObjectPersister
    {
        public static async Task SaveAsync(string path, StorageLocation location, object obj, ObjectPersisterFormat format = ObjectPersisterFormat.Binary)
        {
            using (var stream = await StorageHelperBase.Instance.OpenFileWriteAsync(path, location, true))
            {
                // The write stream does not truncate, so an older, longer content would remain.
                stream.SetLength(0);

                using (var writer = XmlDictionaryWriter.CreateBinaryWriter(stream))
                {
                    CreateSerializer().WriteObject(writer, obj);
                    writer.Flush();
                }
            }
        }

        public static async Task<T> LoadAsync<T>(string path, StorageLocation location, ObjectPersisterFormat format = ObjectPersisterFormat.Binary)
        {
            using (var stream = await StorageHelperBase.Instance.OpenFileReadAsync(path, location))
            using (var reader = XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max))
            {
                return (T)CreateSerializer().ReadObject(reader);
            }
        }

        public static async Task DeleteAsync(string path, StorageLocation location)
        {
            await StorageHelperBase.Instance.DeleteFilesAsync(path, location);
        }

        /// <summary>
        /// The root is declared as object, so every saved object carries its type name and any
        /// type can be loaded back as itself.
        /// </summary>
        private static DataContractSerializer CreateSerializer()
        {
            return new DataContractSerializer(typeof(object), new DataContractSerializerSettings
            {
                DataContractResolver = new TypeNameResolver()
            });
        }

        /// <summary>
        /// Names types the serializer does not know by their full name and assembly, so that
        /// object-typed members come back as the type that was saved.
        /// </summary>
        private class TypeNameResolver : DataContractResolver
        {
            public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver, out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
            {
                if (knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace))
                    return true;

                var dictionary = new XmlDictionary();
                typeName = dictionary.Add(type.FullName);
                typeNamespace = dictionary.Add(type.GetTypeInfo().Assembly.FullName);
                return true;
            }

            public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
            {
                return knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null)
                    ?? Type.GetType(typeName + ", " + typeNamespace);
            }
        }
    }
}
