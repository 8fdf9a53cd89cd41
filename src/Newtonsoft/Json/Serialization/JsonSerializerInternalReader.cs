using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Utilities;
using System.Dynamic;
#if (NET20 || NET35 || SILVERLIGHT || PORTABLE40 || PORTABLE)
using Newtonsoft.Json.Utilities.LinqBridge;
#else
using System.Linq;
#endif

namespace Newtonsoft.Json.Serialization
{
    internal partial class JsonSerializerInternalReader : JsonSerializerInternalBase
    {
        internal enum PropertyPresence
        {
            None,
            Null,
            Value
        }

        internal static object ParseEnum(Type a, object b, bool c) => Enum.Parse((Type)a, (string)b, (bool)c);

        internal static bool IsInteger(object a) => ConvertUtils.IsInteger(a);

        internal static object EnumToObject(Type a, object b) => Enum.ToObject(a, b);

        internal static object ChangeType(object a, Type b, object c) => Convert.ChangeType(a, b, (IFormatProvider)c);

        internal static object ConvertOrCast(object a, object b, Type targetType) => ConvertUtils.ConvertOrCast(a, (CultureInfo)b, targetType);

        internal static object Concat(object a, object b, object c) => string.Concat(a, b, c);

        internal static bool IsIgnored(object a) => ((JsonProperty)a).Ignored;

        internal static void Skip(object a) => ((JsonReader)a).Skip();

        internal static ObjectCreationHandling GetObjectCreationHandling(object a) => ((JsonSerializer)a).ObjectCreationHandling;

        internal static bool InheritsGenericDefinition(Type type, Type genericClassDefinition) => ReflectionUtils.InheritsGenericDefinition(type, genericClassDefinition);

        internal static bool IsWritable(object a) => ((JsonProperty)a).Writable;

        internal static NullValueHandling GetNullValueHandling(object a) => ((JsonSerializer)a).NullValueHandling;

        internal static DefaultValueHandling GetDefaultValueHandling(object a) => ((JsonSerializer)a).DefaultValueHandling;

        internal static bool IsPrimitiveToken(JsonToken token) => JsonReader.IsPrimitiveToken(token);

        internal static object GetDefaultValue(object a) => ((JsonProperty)a).DefaultValue;

        internal static bool ValueEquals(object a, object b) => MiscellaneousUtils.ValueEquals(a, b);

        internal static void SetValue(object a, object b, object c) => ((IValueProvider)a).SetValue(b, c);

        internal static bool IsDefaultCreatorNonPublic(object a) => ((JsonContract)a).DefaultCreatorNonPublic;

        internal static ConstructorHandling GetConstructorHandling(object a) => ((JsonSerializer)a).ConstructorHandling;

        internal static object GetUnderlyingDictionary(object a) => ((IWrappedDictionary)a).UnderlyingDictionary;

        internal static void AddReference(object a, object b, object c, object d) => ((IReferenceResolver)a).AddReference(b, (string)c, d);

        internal static StreamingContext GetContext(object a) => ((JsonSerializer)a).Context;

        internal static void InvokeOnDeserializing(object a, object b, StreamingContext context) => ((JsonContract)a).InvokeOnDeserializing(b, (StreamingContext)context);

        internal static object GetDictionaryKeyContract(object a) => ((JsonDictionaryContract)a).DictionaryKeyContract;

        internal static Type GetDictionaryKeyType(object a) => ((JsonDictionaryContract)a).DictionaryKeyType;

        internal static void SetDictionaryKeyContract(object a, object b) => ((JsonDictionaryContract)a).DictionaryKeyContract = (JsonContract)b;

        internal static object GetDictionaryValueContract(object a) => ((JsonDictionaryContract)a).DictionaryValueContract;

        internal static Type GetDictionaryValueType(object a) => ((JsonDictionaryContract)a).DictionaryValueType;

        internal static void SetDictionaryValueContract(object a, object b) => ((JsonDictionaryContract)a).DictionaryValueContract = (JsonContract)b;

        internal static void SetDictionaryItem(object a, object b, object c) => ((IDictionary)a)[b] = c;

        internal static void InvokeOnDeserialized(object a, object b, StreamingContext context) => ((JsonContract)a).InvokeOnDeserialized(b, (StreamingContext)context);

        internal static Type GetCreatedType(object a) => ((JsonContract)a).CreatedType;

        internal static object GetUnderlyingCollection(object a) => ((IWrappedCollection)a).UnderlyingCollection;

        internal static bool IsFixedSize(object a) => ((IList)a).IsFixedSize;

        internal static Type GetCollectionItemType(object a) => ((JsonArrayContract)a).CollectionItemType;

        internal static int AddToList(object a, object b) => ((IList)a).Add((object)b);

        internal static int GetCount(object a) => ((ICollection)a).Count;

        internal static object ReadToken(object a) => JToken.ReadFrom((JsonReader)a);

        internal static void AddSerializationValue(object a, object b, object c) => ((SerializationInfo)a).AddValue((string)b, (object)c);

        internal static object InvokeCreator(object a, object b) => ((ObjectConstructor<object>)a).Invoke((object[])b);

        internal static object GetDynamicProperties(object a) => ((JsonDynamicContract)a).Properties;

        internal static object GetClosestMatchProperty(object a, object b) => ((JsonPropertyCollection)a).GetClosestMatchProperty((string)b);

        internal static Type GetValueType(object a) => ((JsonReader)a).ValueType;

        internal static bool TrySetMember(object a, object b, object c) => DynamicUtils.TrySetMember((IDynamicMetaObjectProvider)a, (string)b, (object)c);

        internal static object GetOverrideConstructor(object a) => ((JsonObjectContract)a).OverrideConstructor;

        internal static bool ConstructorsDiffer(object a, object b) => (ConstructorInfo)a != (ConstructorInfo)b;

        internal static object GetParameters(object a) => ((MethodBase)a).GetParameters();

        internal static object InvokeConstructor(object a, object b) => ((ConstructorInfo)a).Invoke((object[])b);

        internal static object GetParametrizedConstructor(object a) => ((JsonObjectContract)a).ParametrizedConstructor;

        internal static object GetUnderlyingName(object a) => ((JsonProperty)a).UnderlyingName;

        internal static bool MoveNext(object a) => ((IEnumerator)a).MoveNext();

        internal static object GetEnumerator(object a) => ((IEnumerable)a).GetEnumerator();

        internal static object GetCurrent(object a) => ((IEnumerator)a).Current;

        internal static object GetDictionaryEnumerator(object a) => ((IDictionary)a).GetEnumerator();

        internal static void AddToDictionary(object a, object b, object c) => ((IDictionary)a).Add(b, c);

        internal static object ReadAsBytes(object a) => ((JsonReader)a).ReadAsBytes();

        internal static object GetObjectProperties(object a) => ((JsonObjectContract)a).Properties;

        internal static MissingMemberHandling GetMissingMemberHandling(object a) => ((JsonSerializer)a).MissingMemberHandling;

        internal static object GetMemberName(object a) => ((MemberInfo)a).Name;

        internal static Required GetRequired(object a) => ((JsonProperty)a).Required;

        internal static object GetPropertyName(object a) => ((JsonProperty)a).PropertyName;

        private sealed class CreateListClosure
        {
            public JsonSerializerInternalReader internalReader;
            public JsonReader reader;
            public string id;
            public JsonArrayContract contract;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public CreateListClosure()
            {
                InitializeRuntime();
                InitializeInstance(this);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void PopulateCreatedList(IList list, bool isTemporaryListReference)
            {
                if (id != null && isTemporaryListReference)
                {
                    throw internalReader.CreateSerializationException(reader, StringUtils.FormatWith((string)GetString(123094), (IFormatProvider)GetInvariantCulture(), GetUnderlyingType(contract)));
                }

                if (MethodsDiffer(GetOnSerializing(contract), null) && isTemporaryListReference)
                {
                    throw internalReader.CreateSerializationException(reader, StringUtils.FormatWith((string)GetString(123212), (IFormatProvider)GetInvariantCulture(), GetUnderlyingType(contract)));
                }

                if (MethodsDiffer(GetOnError(contract), null) && isTemporaryListReference)
                {
                    throw internalReader.CreateSerializationException(reader, StringUtils.FormatWith((string)GetString(123336), (IFormatProvider)GetInvariantCulture(), GetUnderlyingType(contract)));
                }

                internalReader.PopulateList((IWrappedCollection)CreateWrapper(contract, list), reader, id, contract);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InitializeRuntime()
            {
                cH8IXcwQY4Peh2qpAn.xrUtBVoaXtCT6B0w6a.zwLOo2nzDS36B();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetString(int a) => vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(a);

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetInvariantCulture() => (CultureInfo)CultureInfo.InvariantCulture;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Type GetUnderlyingType(object a) => ((JsonContract)a).UnderlyingType;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetOnSerializing(object a) => ((JsonContract)a).OnSerializing;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool MethodsDiffer(object a, object b) => (MethodInfo)a != (MethodInfo)b;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetOnError(object a) => ((JsonContract)a).OnError;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object CreateWrapper(object a, object b) => ((JsonArrayContract)a).CreateWrapper((object)b);
        }
    }
}
