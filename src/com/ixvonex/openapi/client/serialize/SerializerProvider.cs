/*
 * Holds one process-wide lookup from content type to serializer and deserializer, created lazily
 * by getInstance and filled once by initial. Form content has both a serializer,
 * Param2RequestSerializer, and a deserializer, while JSON has only a deserializer. Both
 * deserializer entries parse JSON.
 */
using System;
using System.Collections.Generic;
using com.ixvonex.openapi.client.entity;

namespace com.ixvonex.openapi.client.serialize
{
    public class SerializerProvider
    {
        private static volatile SerializerProvider singleton;
        private static Object _lock = new Object();

        public static SerializerProvider getInstance()
        {
            // Double-checked locking; the instance is filled by initial before it is published, so a
            // thread that sees it outside the lock finds its dictionaries complete.
            if (singleton == null)
            {
                lock (_lock)
                {
                    if (singleton == null)
                    {
                        SerializerProvider provider = new SerializerProvider();
                        provider.initial();
                        singleton = provider;
                    }
                }
            }
            return singleton;
        }

        Dictionary<string, Serializer> serializers = new Dictionary<string,Serializer>();

        Dictionary<string, DeSerializer> deserializers = new Dictionary<string, DeSerializer>();

        private SerializerProvider() {
        }

        private void initial() {
            serializers.Add(Constants.CONTENT_TYPE_FORM, new Param2RequestSerializer());
            
            // Form-encoded responses are parsed as JSON too, by a separate Json2Deserializer
            // instance.
            deserializers.Add(Constants.CONTENT_TYPE_FORM, new Json2Deserializer());
            deserializers.Add(Constants.CONTENT_TYPE_JSON, new Json2Deserializer());
            
        }


        public Serializer getSerializer(string contentType)
        {
            // An unregistered content type, such as JSON here, makes the indexer throw
            // KeyNotFoundException, and null throws ArgumentNullException.
            return serializers[contentType];
        }

        public DeSerializer getDeSerializer(string contentType)
        {
            return deserializers[contentType];
        }
    }
}
