/*
 * Supplies System.Text.Json contracts for MailMessageRequest and its nested BodyType enum and
 * MessageAddress type, as part of a partial JsonSerializerContext. Each Create_ method first lets
 * a converter registered in the options take over the type. Otherwise it builds the contract
 * itself: an object contract with a parameterless creator and a lazily built property list for the
 * two class types, or a plain value contract for the enum. MailMessageRequest data can be written
 * along two paths: the eleven property descriptors from MailMessageRequestPropInit, which
 * deserialization also relies on, or the direct writer MailMessageRequestSerializeHandler, which
 * emits the same eleven properties in the same order. Because of this, the property list and the
 * direct writer have to be changed together whenever a property is added, renamed or retyped.
 */
#pragma warning disable CS9113, SYSLIB1222 // Parameter is unread, target application context doesn't support JSON source generation

namespace ObviFen.ElreTra.IPC.Common.Payloads {
    public partial class JsonPayloadSerializerContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver {
        /// <summary>
        /// Builds the contract the serializer uses for MailMessageRequest under the given options.
        /// The returned contract is tagged with this context on both branches, whether it wraps a
        /// runtime converter or was described here.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest> Create_MailMessageRequest(global::System.Text.Json.JsonSerializerOptions options) {
            // When the options hold a converter for MailMessageRequest, the out value already
            // wraps that converter and the whole object description below is skipped.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest> jsonTypeInfo)) {
                // Describes MailMessageRequest as an object created through its parameterless
                // constructor. Deserialization therefore fills it property by property through the
                // setters, which is why the parameterized creator and the constructor parameter
                // list are left null.
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest> {
                    // The property list is not built here: the initializer lambda ignores its
                    // argument and calls MailMessageRequestPropInit with the captured options only
                    // when the serializer first asks for properties. The constructor lookup just
                    // below searches for an instance constructor with an empty parameter list,
                    // matching this creator; if that constructor is removed, the creator no longer
                    // compiles.
                    ObjectCreator = static () => new global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => MailMessageRequestPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = MailMessageRequestSerializeHandler
                };

                // CreateObjectInfo binds the description to these options. The property
                // initializer captured this same options argument, so the properties are built
                // against the options that own this contract.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                // A null NumberHandling means the type sets no number handling of its own and the
                // setting from the options applies; each property below also leaves its own
                // NumberHandling null.
                jsonTypeInfo.NumberHandling = null;
            }
            
            // Set after the if block, so a contract built around a runtime converter also reports
            // this context as its source.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Builds the eleven property descriptors for MailMessageRequest. The array index fixes
        /// each property's position, and the order here (BaseUrl, AuthToken, From, To, Cc, Bcc,
        /// Subject, Body, MessageType, FileAttachmentPaths, HandleType) matches the order
        /// MailMessageRequestSerializeHandler writes, so both paths list the properties in the same
        /// sequence.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] MailMessageRequestPropInit(global::System.Text.Json.JsonSerializerOptions options) {
            // The length is fixed at 11 and filled by indices 0 through 10. A twelfth property
            // needs a larger array, or its assignment throws IndexOutOfRangeException; dropping a
            // property without shrinking the array leaves a null slot.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[11];

            // BaseUrl is read and written through the typed getter and setter lambdas, so no
            // reflection is needed to get or set the value. With Converter null, the string
            // converter is resolved from the options.
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> {
                // IsProperty, IsPublic and IsVirtual describe how BaseUrl is declared on
                // MailMessageRequest. They stay correct only while it remains a public,
                // non-virtual property.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest),
                Converter = null,
                Getter = static obj => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).BaseUrl,
                Setter = static (obj, value) => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).BaseUrl = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "BaseUrl",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest).GetProperty("BaseUrl", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            // With JsonPropertyName null, the JSON name comes from PropertyName after any naming
            // policy in the options. When no policy is set, the key is written as BaseUrl.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);

            // AuthToken has the same string shape as BaseUrl. The ! after value in the setter only
            // suppresses the nullable warning and adds no runtime check.
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest),
                Converter = null,
                Getter = static obj => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).AuthToken,
                Setter = static (obj, value) => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).AuthToken = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "AuthToken",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest).GetProperty("AuthToken", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            // Second slot, matching the second property written by the direct writer.
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info1);

            // From holds a single MessageAddress. With Converter null, its handling comes from the
            // MessageAddress contract resolved through the options, which this context can supply
            // through Create_MessageAddress.
            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress> {
                // The attribute lookup at the end of this block matches the property by the name
                // From and by the exact type MessageAddress. If the property is renamed or retyped
                // and the lookup is left unchanged, it finds nothing.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest),
                Converter = null,
                Getter = static obj => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).From,
                Setter = static (obj, value) => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).From = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "From",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest).GetProperty("From", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            // Third slot; From is the first property whose value is an object rather than a
            // string.
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress>(options, info2);

            // To is a List of MessageAddress. This descriptor covers only the list property
            // itself; elements are handled by the list contract resolved from the options.
            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress>> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest),
                Converter = null,
                Getter = static obj => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).To,
                Setter = static (obj, value) => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).To = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "To",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest).GetProperty("To", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::System.Collections.Generic.List<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            // Fourth slot. To, Cc and Bcc share one descriptor shape and differ only in the
            // property they get and set.
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.List<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress>>(options, info3);

            // Cc works the same way as To. The setter is called only for keys present in the JSON,
            // so a missing Cc key leaves whatever value the new instance already held.
            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress>> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest),
                Converter = null,
                Getter = static obj => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).Cc,
                Setter = static (obj, value) => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).Cc = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Cc",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest).GetProperty("Cc", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::System.Collections.Generic.List<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            // Fifth slot.
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.List<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress>>(options, info4);

            // Bcc repeats the To and Cc shape for the third recipient list.
            var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress>> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest),
                Converter = null,
                Getter = static obj => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).Bcc,
                Setter = static (obj, value) => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).Bcc = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Bcc",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest).GetProperty("Bcc", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::System.Collections.Generic.List<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            // Sixth slot, after which the remaining properties return to strings.
            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.List<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress>>(options, info5);

            // Subject is a plain string property, read and written through the typed lambdas
            // below.
            var info6 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest),
                Converter = null,
                Getter = static obj => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).Subject,
                Setter = static (obj, value) => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).Subject = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Subject",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest).GetProperty("Subject", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            // Seventh slot.
            properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info6);

            // Body is a plain string property, handled exactly like Subject.
            var info7 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest),
                Converter = null,
                Getter = static obj => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).Body,
                Setter = static (obj, value) => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).Body = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Body",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest).GetProperty("Body", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            // Eighth slot.
            properties[7] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info7);

            // MessageType has the enum type BodyType. With Converter null, it resolves to the
            // BodyType contract, which Create_BodyType builds from a runtime converter or from the
            // default enum converter.
            var info8 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.BodyType> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest),
                Converter = null,
                Getter = static obj => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).MessageType,
                Setter = static (obj, value) => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).MessageType = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "MessageType",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest).GetProperty("MessageType", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.BodyType), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            // Ninth slot.
            properties[8] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.BodyType>(options, info8);

            // FileAttachmentPaths is a List of string. Under the default replace handling,
            // deserialization assigns a whole new list through the setter instead of adding to an
            // existing one.
            var info9 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<string>> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest),
                Converter = null,
                Getter = static obj => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).FileAttachmentPaths,
                Setter = static (obj, value) => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).FileAttachmentPaths = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "FileAttachmentPaths",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest).GetProperty("FileAttachmentPaths", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::System.Collections.Generic.List<string>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            // Tenth slot.
            properties[9] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.List<string>>(options, info9);

            // HandleType has the enum type MessageHandleType and is the last property in both the
            // array and the direct writer.
            var info10 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageHandleType> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest),
                Converter = null,
                Getter = static obj => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).HandleType,
                Setter = static (obj, value) => ((global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest)obj).HandleType = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "HandleType",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest).GetProperty("HandleType", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageHandleType), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            // Eleventh and last slot; after this assignment every index of the array is filled.
            properties[10] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageHandleType>(options, info10);

            // The serializer takes this array as the property list of the contract built in
            // Create_MailMessageRequest.
            return properties;
        }
        /// <summary>
        /// Writes a MailMessageRequest straight to the writer without walking the property
        /// descriptors. It is wired in as the SerializeHandler of the contract built in
        /// Create_MailMessageRequest.
        /// </summary>
        private void MailMessageRequestSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest? value) {
            // A null request becomes the JSON literal null rather than an empty object.
            if (value is null) {
                writer.WriteNullValue();
                return;
            }

            // The writes below follow the same fixed order as indices 0 to 10 in
            // MailMessageRequestPropInit, and each of the eleven properties is always written.
            writer.WriteStartObject();
            // WriteString with a null string writes a JSON null, so a null BaseUrl produces a key
            // with value null instead of being left out. The same holds for AuthToken, Subject and
            // Body.
            writer.WriteString(PropName_BaseUrl, value.BaseUrl);
            writer.WriteString(PropName_AuthToken, value.AuthToken);
            // For non-string values, the property name is written first and a separate handler
            // writes the value. The name write and the value write for each property have to stay
            // adjacent.
            writer.WritePropertyName(PropName_From);
            // From is written by the MessageAddress writer directly, without going through
            // JsonSerializer.
            MessageAddressSerializeHandler(writer, value.From);
            writer.WritePropertyName(PropName_To);
            // One list writer handles To and is reused unchanged for Cc and Bcc on the following
            // lines.
            ListMessageAddressSerializeHandler(writer, value.To);
            writer.WritePropertyName(PropName_Cc);
            ListMessageAddressSerializeHandler(writer, value.Cc);
            writer.WritePropertyName(PropName_Bcc);
            ListMessageAddressSerializeHandler(writer, value.Bcc);
            writer.WriteString(PropName_Subject, value.Subject);
            writer.WriteString(PropName_Body, value.Body);
            writer.WritePropertyName(PropName_MessageType);
            // MessageType goes through JsonSerializer with the BodyType contract, so the converter
            // that contract holds decides how the enum value appears in the output.
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.MessageType, BodyType);
            writer.WritePropertyName(PropName_FileAttachmentPaths);
            // The attachment paths are written through the string list writer.
            ListStringSerializeHandler(writer, value.FileAttachmentPaths);
            writer.WritePropertyName(PropName_HandleType);
            // HandleType is written the same way as MessageType, using the MessageHandleType
            // contract.
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.HandleType, MessageHandleType);
            // Closes the object opened by WriteStartObject above.
            writer.WriteEndObject();
        }

        /// <summary>
        /// JSON type info for the <see cref="global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.BodyType"/> type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.BodyType> BodyType => _BodyType ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.BodyType>)Options.GetTypeInfo(typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.BodyType));
        /// <summary>
        /// Builds the contract for the BodyType enum, which MessageType uses on both the descriptor
        /// path and the direct writer.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.BodyType> Create_BodyType(global::System.Text.Json.JsonSerializerOptions options) {
            // A converter for BodyType registered in the options takes precedence over the default
            // enum handling.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.BodyType>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.BodyType> jsonTypeInfo)) {
                // Creates a value contract with no properties, using the default enum converter
                // obtained for these options.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.BodyType>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetEnumConverter<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.BodyType>(options));
            }

            // Tags the contract with this context on both branches, as in
            // Create_MailMessageRequest.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// JSON type info for the <see cref="global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress"/> type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress> MessageAddress => _MessageAddress ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress>)Options.GetTypeInfo(typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress));
        /// <summary>
        /// Builds the MessageAddress contract in the same way as Create_MailMessageRequest, with
        /// its own property initializer and direct writer.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress> Create_MessageAddress(global::System.Text.Json.JsonSerializerOptions options) {
            // A converter registered in the options for MessageAddress replaces the object
            // description below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress> jsonTypeInfo)) {
                // Describes MessageAddress as an object created through its parameterless
                // constructor, with properties filled one by one through setters. Its property
                // list comes from MessageAddressPropInit and is built only when first needed.
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress> {
                    ObjectCreator = static () => new global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => MessageAddressPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::ObviFen.ElreTra.IPC.Common.Payloads.MailMessageRequest.MessageAddress).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = MessageAddressSerializeHandler
                };

                // Binds the MessageAddress description to the same options the property
                // initializer captured.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                // Leaves number handling to the options, as for MailMessageRequest.
                jsonTypeInfo.NumberHandling = null;
            }
            
            // Set outside the if block, so a converter-based contract also reports this context as
            // its source.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
