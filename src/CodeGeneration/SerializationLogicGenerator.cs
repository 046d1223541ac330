/*
 * Generates serialize and populate methods at run time for classes marked with
 * CompactSerializableAttribute, one pair per property group. ProcessSingleType emits a dynamic
 * assembly whose static IL methods come from BuildSerializationMethod and BuildPopulateMethod.
 * Delegates to those methods are stored in two static maps keyed by type and lowercased group
 * name. GetSerializationMethod and GetPopulateMethod build a type's entries on first request and
 * return wrappers that look the delegate up again on every call. The byte layout puts every
 * ICompactSerializable property's control byte first, then each property's data in Order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace Mivolin.Thumbnails.CodeGeneration
{
    public class SerializationLogicGenerator
    {
        /// <summary>
        /// Per class, maps each lowercased group name to a delegate that turns an instance into
        /// bytes. It is filled by BuildSerializationMethods and read only under the lock.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<string, Func<object, IEnumerable<byte>>>> SerializationToGroupMethods = new Dictionary<Type, Dictionary<string, Func<object, IEnumerable<byte>>>>();
        /// <summary>
        /// Uses the same keys as the serialization map and holds delegates that fill an existing
        /// instance from bytes and return it.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<string, Func<IEnumerable<byte>, object, object>>> PopulateFromGroupMethods = new Dictionary<Type, Dictionary<string, Func<IEnumerable<byte>, object, object>>>();
        /// <summary>
        /// Guards both maps. Monitor locks are reentrant, so ProcessSingleType can take this lock
        /// again while GetSerializationMethod already holds it.
        /// </summary>
        private static readonly object @lock = new object();
        /// <summary>
        /// Builds or rebuilds the group methods for T, counting inherited attributes. Calling it
        /// again for the same type emits a new assembly and replaces that type's cached delegates.
        /// Wrappers already handed out pick up the new delegates on their next call.
        /// </summary>
        public static void ProcessSingleType<T>()
        {            
            var type = typeof(T);
            var attributes = type.GetCustomAttributes(typeof (CompactSerializableAttribute), true);
            if (attributes == null || attributes.Length < 1)
            {
                throw new ArgumentException(string.Format("Passed type ({0}) is not marked with attribute {1}", type.Name, typeof (CompactSerializableAttribute).Name));
            }
            lock (@lock)
            {
                var moduleName = type.Assembly.GetName().Name + "_" + type.Name + "_SerializationExtention";
                var assemblyName = new AssemblyName { Name = moduleName };
                var assemblyB = AssemblyBuilder.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
                var moduleBuilder = assemblyB.DefineDynamicModule(moduleName);
                BuildSerializationMethods<T>(moduleBuilder);
            }
        }

        public static Func<T, IEnumerable<byte>> GetSerializationMethod<T>() where T:class
        {
            return GetSerializationMethod<T>(string.Empty);
        }

        public static Func<IEnumerable<byte>, T, T> GetPopulateMethod<T>()
            where T : class
        {
            return GetPopulateMethod<T>(string.Empty);
        }

        /// <summary>
        /// Pairs a property with one of its attribute instances, so a property carrying several
        /// such attributes yields several pairs.
        /// </summary>
        private class PropertyAndAttributeInfo<TAttr> where TAttr : CompactSerializablePropertyAttribute
        {
            public PropertyInfo PropertyInfo  { get; set; }
            public TAttr Attribute { get; set; }
        }

        /// <summary>
        /// Group names are lowercased here and when the maps are built, so "Main" and "MAIN" select
        /// the same group. A null groupName throws NullReferenceException. T's methods are built on
        /// first use, and ArgumentException is thrown if no property is marked for the group.
        /// </summary>
        public static Func<T, IEnumerable<byte>> GetSerializationMethod<T>(string groupName) where T : class
        {
            groupName = groupName.ToLower();
            var type = typeof (T);
            lock (@lock)
            {
                PrepareToGetMethod<T>(!SerializationToGroupMethods.ContainsKey(type));
                if (!SerializationToGroupMethods[type].ContainsKey(groupName))
                {
                    throw new ArgumentException(string.Format("There is no any property marked for serialization with such group id ({0})", groupName));
                }
                // The wrapper reads the delegate under the lock on every call instead of capturing
                // it, so it follows any later rebuild.
                return arg =>
                {
                    Func<object, IEnumerable<byte>> method;
                    lock (@lock)
                    {
                        method = SerializationToGroupMethods[type][groupName];
                    }
                    return method.Invoke(arg);
                };
            }
        }

        /// <summary>
        /// Reading counterpart of GetSerializationMethod: the returned function fills the passed
        /// instance from bytes and returns that same instance cast to T.
        /// </summary>
        public static Func<IEnumerable<byte>, T, T> GetPopulateMethod<T>(string groupName) where T : class
        {
            groupName = groupName.ToLower();
            var type = typeof (T);
            lock (@lock)
            {
                PrepareToGetMethod<T>(!SerializationToGroupMethods.ContainsKey(type));
                if (!PopulateFromGroupMethods[type].ContainsKey(groupName))
                {
                    throw new ArgumentException(string.Format("There is no any property marked for serialization with such group id ({0})", groupName));
                }
                return (arg, obj) =>
                {
                    Func<IEnumerable<byte>, object, object> method;
                    lock (@lock)
                    {
                        method = PopulateFromGroupMethods[type][groupName];
                    }
                    return (T)method.Invoke(arg, obj);
                };
            }
        }

        /// <summary>
        /// Checks for the attribute declared on T itself, without inheritance, on every call. The
        /// methods are built only when isNotCreated is true.
        /// </summary>
        private static void PrepareToGetMethod<T>(bool isNotCreated)
        {
            CheckType<CompactSerializableAttribute>(typeof(T));
            if (isNotCreated)
            {
                ProcessSingleType<T>();
            }
        }
        /// <summary>
        /// Runs under the lock taken by ProcessSingleType. It resets the type's maps, then emits
        /// one public type per group holding a serialize method and a populate method. Example: A
        /// (group "Main", Order 2), B ("main", Order 1) and C ("Extra", Order 1) give group "main"
        /// with [B, A] and group "extra" with [C].
        /// </summary>
        private static void BuildSerializationMethods<T>(ModuleBuilder moduleBuilder)
        {
            var type = typeof(T);
            SerializationToGroupMethods[type] = new Dictionary<string, Func<object, IEnumerable<byte>>>();
            PopulateFromGroupMethods[type] = new Dictionary<string, Func<IEnumerable<byte>, object, object>>();
            var propertyGroupings = ListPropertiesWithAttributes<CompactSerializablePropertyAttribute>(type).GroupBy(info => info.Attribute.GroupName.ToLower());
            foreach (var grouping in propertyGroupings)
            {
                var name = grouping.Key;
                var typeBuilder = moduleBuilder.DefineType(type.Name + "_SerializationLogic_" + name, TypeAttributes.Public);

                var serializationMethodName = "SerializeGroup_" + name;
                var populateMethodName = "PopulateGroup_" + name;                

                // OrderBy is stable, so properties with equal Order keep the order reflection
                // returned. Both emitted methods use this one list, which keeps their layouts
                // matched.
                var properties = grouping.OrderBy(i => i.Attribute.Order).Select(i => i.PropertyInfo).ToList();

                BuildSerializationMethod(typeBuilder, type, properties, serializationMethodName);
                BuildPopulateMethod(typeBuilder, type, properties, populateMethodName);

                Type createdType = typeBuilder.CreateType();
                // Each call finds the static method by name and invokes it through reflection.
                // Exceptions from the generated code therefore arrive wrapped in
                // TargetInvocationException.
                SerializationToGroupMethods[type][grouping.Key] = @object => (IEnumerable<byte>)createdType.GetMethod(serializationMethodName).Invoke(null, new[] { @object });
                PopulateFromGroupMethods[type][grouping.Key] = (bytes, @object) => (T)createdType.GetMethod(populateMethodName).Invoke(null, new[] { bytes, @object });
            }
        }

        private static void CheckType<TAttr>(Type type) where TAttr : CompactSerializableAttribute
        {
            if (!type.GetCustomAttributes(typeof(TAttr), false).Any())
            {
                throw new ArgumentException(string.Format("Can't generate serialization methods for type ({0}) because it's not marked with attribute {1}.", type.FullName, typeof(TAttr).Name));
            }
        }

        /// <summary>
        /// Lists public instance properties with one entry per TAttr attribute found on each, not
        /// counting inherited attributes. Properties without the attribute are skipped.
        /// </summary>
        private static IEnumerable<PropertyAndAttributeInfo<TAttr>> ListPropertiesWithAttributes<TAttr>(Type type) where TAttr : CompactSerializablePropertyAttribute
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .SelectMany(propertyInfo => propertyInfo.GetCustomAttributes(typeof(TAttr), false), (propertyInfo, attribute) => new PropertyAndAttributeInfo<TAttr> { PropertyInfo = propertyInfo, Attribute = (TAttr)attribute });
        }

        /// <summary>
        /// Maps parameter type to ByteConverter.GetBytes overload; for example, GetBytes(int)
        /// becomes the entry for int. A GetBytes overload with any other parameter count throws.
        /// </summary>
        private static Dictionary<Type, MethodInfo> ListOfSupportedTypesByByteConverter()
        {
            var supportedTypesByByteConverter = new Dictionary<Type, MethodInfo>();
            foreach (var methodInfo in typeof(ByteConverter).GetMethods(BindingFlags.Public | BindingFlags.Static).Where(mi => mi.Name == "GetBytes"))
            {
                var methodInfoParameters = methodInfo.GetParameters();
                if (methodInfoParameters.Count() != 1)
                {
                    throw new ArgumentException("There is method `GetBytes` with {0} parameters ByteConverter. We expect only methods with single parameter");
                }
                supportedTypesByByteConverter.Add(methodInfoParameters[0].ParameterType, methodInfo);
            }
            return supportedTypesByByteConverter;
        }

        /// <summary>
        /// Maps return type to each public static ByteConverter method whose only parameter is
        /// IEnumerator&lt;byte&gt;. Two such methods with the same return type make Add throw
        /// ArgumentException.
        /// </summary>
        private static Dictionary<Type, MethodInfo> ListOfSupportedTypesByByteConverterReversed()
        {
            var supportedTypesByByteConverter = new Dictionary<Type, MethodInfo>();
            foreach (var methodInfo in typeof(ByteConverter).GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(mi =>
                {
                    var methodInfoParameters = mi.GetParameters();
                    return methodInfoParameters.Count() == 1 && methodInfoParameters[0].ParameterType.Equals(typeof(IEnumerator<byte>));
                }))
            {
                supportedTypesByByteConverter.Add(methodInfo.ReturnType, methodInfo);
            }
            return supportedTypesByByteConverter;
        }

        /// <summary>
        /// Emits a static method that takes a T and returns a List&lt;byte&gt; typed as
        /// IEnumerable&lt;byte&gt;. Example: properties [X: byte 5, S: ICompactSerializable with
        /// control byte 2 and bytes {7, 8}, Y: byte 9] produce {2, 5, 7, 8, 9}. Unsupported
        /// property types throw NotSupportedException while the method is being built, not later
        /// during serialization.
        /// </summary>
        private static void BuildSerializationMethod(TypeBuilder typeBuilder, Type type, IList<PropertyInfo> properties, string serializationMethodName)
        {
            var argumentType = type;
            var resultType = typeof(IEnumerable<byte>);
            
            var supportedTypesByByteConverter = ListOfSupportedTypesByByteConverter();

            var methodBuilder = typeBuilder.DefineMethod(serializationMethodName, MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.HideBySig);
            methodBuilder.SetParameters(argumentType);
            methodBuilder.SetReturnType(resultType);
            var generator = methodBuilder.GetILGenerator();

            var list = generator.DeclareLocal(typeof(List<byte>));
            generator.Emit(OpCodes.Newobj, typeof(List<byte>).GetConstructors()[0]);
            generator.Emit(OpCodes.Stloc, list);

            var variableStoringByteController = new Dictionary<PropertyInfo, LocalBuilder>();
            // The first pass writes each ICompactSerializable property's control byte ahead of all
            // data, in property order. A null value here throws NullReferenceException at the
            // callvirt.
            var propertiesOfTypeCompactSerializable = properties.Where(pi => pi.PropertyType.GetInterface("ICompactSerializable") != null);
            foreach (var propertyInfo in propertiesOfTypeCompactSerializable)
            {
                generator.Emit(OpCodes.Ldloc, list);
                generator.Emit(OpCodes.Ldarg_0);
                generator.EmitCall(OpCodes.Callvirt, propertyInfo.GetGetMethod(), null);
                var controlByte = generator.DeclareLocal(typeof(byte));
                generator.EmitCall(OpCodes.Callvirt, typeof(ICompactSerializable).GetMethod("GetControlByte"), null);
                generator.Emit(OpCodes.Stloc, controlByte);
                generator.Emit(OpCodes.Ldloc, controlByte);
                generator.EmitCall(OpCodes.Callvirt, typeof(List<byte>).GetMethod("Add"), null);
                variableStoringByteController[propertyInfo] = controlByte;
            }
            
            foreach (var propertyInfo in properties)
            {
                generator.Emit(OpCodes.Ldloc, list);
                generator.Emit(OpCodes.Ldarg_0);
                generator.EmitCall(OpCodes.Callvirt, propertyInfo.GetGetMethod(), null);
                // Enums are matched by their underlying type, so a byte-backed enum takes the
                // single-byte path.
                var propertyType = propertyInfo.PropertyType.IsEnum ? Enum.GetUnderlyingType(propertyInfo.PropertyType) : propertyInfo.PropertyType;
                // The checks run in a fixed order: ICompactSerializable first, then a single raw
                // byte, then any ByteConverter overload.
                if (propertyInfo.PropertyType.GetInterface("ICompactSerializable") != null)
                {
                    generator.EmitCall(OpCodes.Callvirt, typeof(ICompactSerializable).GetMethod("GetBytes"), null);
                    generator.EmitCall(OpCodes.Callvirt, typeof(List<byte>).GetMethod("AddRange"), null);                    
                }
                else if (propertyType == typeof(byte))
                {
                    generator.EmitCall(OpCodes.Callvirt, typeof(List<byte>).GetMethod("Add"), null);
                }
                else if (supportedTypesByByteConverter.ContainsKey(propertyType))
                {
                    generator.EmitCall(OpCodes.Call, supportedTypesByByteConverter[propertyType], null);
                    generator.EmitCall(OpCodes.Callvirt, typeof(List<byte>).GetMethod("AddRange"), null);
                }
                else
                {
                    throw new NotSupportedException(string.Format("Property {0} marked as SerializeToGroup but its type ({1}) is not supported", propertyInfo.Name, propertyInfo.PropertyType.FullName));
                }
            }
            generator.Return(list);
        }


        /// <summary>
        /// Emits a static method (bytes, instance) that sets properties on the passed instance, not
        /// on a new one, and returns it. One enumerator is shared by every read step, and the steps
        /// consume bytes in the order BuildSerializationMethod wrote them.
        /// </summary>
        private static void BuildPopulateMethod(TypeBuilder typeBuilder, Type type, IList<PropertyInfo> properties, string deserealizationMethodName)
        {
            var objectType = type;
            var sourceType = typeof(IEnumerable<byte>);

            var supportedTypesByByteConverter = ListOfSupportedTypesByByteConverterReversed();

            var methodBuilder = typeBuilder.DefineMethod(deserealizationMethodName, MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.HideBySig);
            methodBuilder.SetParameters(sourceType, objectType);
            methodBuilder.SetReturnType(objectType);
            var generator = methodBuilder.GetILGenerator();

            var resultObject = generator.DeclareLocal(objectType);
            var enumrator = generator.DeclareLocal(typeof(IEnumerator<byte>));
            generator.Emit(OpCodes.Ldarg_1);
            generator.Emit(OpCodes.Stloc, resultObject);
            generator.Emit(OpCodes.Ldarg_0);
            generator.EmitCall(OpCodes.Callvirt, typeof(IEnumerable<byte>).GetMethod("GetEnumerator"), null);
            generator.Emit(OpCodes.Stloc, enumrator);

            var variableStoringByteController = new Dictionary<PropertyInfo, LocalBuilder>();
            // Declares one byte local per ICompactSerializable property, in the same order as the
            // serializer's leading control bytes, before any property data is read.
            var propertiesOfTypeCompactSerializable = properties.Where(pi => pi.PropertyType.GetInterface("ICompactSerializable") != null);
            foreach (var propertyInfo in propertiesOfTypeCompactSerializable)
            {
                var controlByte = generator.DeclareLocal(typeof(byte));                
                generator.EnumeratorMoveNext(enumrator);
                generator.EnumeratorCurrent(enumrator, controlByte);
                variableStoringByteController[propertyInfo] = controlByte;
            }
            foreach (var propertyInfo in properties)
            {
                var propertyType = propertyInfo.PropertyType.IsEnum ? Enum.GetUnderlyingType(propertyInfo.PropertyType) : propertyInfo.PropertyType;
                // Creates the value with its parameterless constructor, which throws
                // ArgumentException at build time if missing. It then passes in the saved control
                // byte and the shared enumerator. Populate must consume exactly the bytes its
                // GetBytes wrote, or every later property reads shifted data.
                if (propertyInfo.PropertyType.GetInterface("ICompactSerializable") != null)
                {
                    generator.BeginScope();
                    var valueObject = generator.DeclareLocal(propertyInfo.PropertyType);
                    generator.Emit(OpCodes.Newobj, propertyInfo.PropertyType.GetConstructorWithoutParameters());
                    generator.Emit(OpCodes.Stloc, valueObject);
                    generator.Emit(OpCodes.Ldloc, valueObject);                    
                    generator.Emit(OpCodes.Ldloc, variableStoringByteController[propertyInfo]);
                    generator.Emit(OpCodes.Ldloc, enumrator);
                    generator.EmitCall(OpCodes.Callvirt, typeof(ICompactSerializable).GetMethod("Populate"), null);
                    generator.Emit(OpCodes.Ldloc, resultObject);
                    generator.Emit(OpCodes.Ldloc, valueObject);                    
                    generator.EmitCall(OpCodes.Callvirt, propertyInfo.GetSetMethod(), null);
                    generator.EndScope();
                }
                else if (propertyType == typeof(byte))
                {
                    generator.Emit(OpCodes.Ldloc, resultObject);
                    // The enumerator is pushed before it is advanced so that it becomes the target
                    // of the Current getter that follows.
                    generator.Emit(OpCodes.Ldloc, enumrator);
                    generator.EnumeratorMoveNext(enumrator);
                    generator.EmitCall(OpCodes.Callvirt, typeof(IEnumerator<byte>).GetProperty("Current").GetGetMethod(), null);
                    generator.EmitCall(OpCodes.Callvirt, propertyInfo.GetSetMethod(), null);
                }
                else if (supportedTypesByByteConverter.ContainsKey(propertyType))
                {
                    // The ByteConverter method reads from the shared enumerator itself. It must
                    // consume as many bytes as the matching GetBytes overload produced.
                    generator.Emit(OpCodes.Ldloc, resultObject);
                    generator.Emit(OpCodes.Ldloc, enumrator);
                    generator.EmitCall(OpCodes.Call, supportedTypesByByteConverter[propertyType], null);
                    generator.EmitCall(OpCodes.Callvirt, propertyInfo.GetSetMethod(), null);
                }
                else
                {
                    throw new NotSupportedException(string.Format("Property {0} marked as SerializeToGroup but its type ({1}) is not supported", propertyInfo.Name, propertyInfo.PropertyType.FullName));
                }
            }
            generator.Return(resultObject);
        }
    }
}
