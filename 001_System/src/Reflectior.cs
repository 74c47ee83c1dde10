/*
 * Reflection helpers that call methods, create instances, read and write fields and properties by
 * name, pick overloads and scan loaded assemblies for derived types. Scan results are kept in a
 * dictionary held in the shared cache, and that dictionary is locked during lookups. ConvertValue
 * first keeps values that already fit the target type. Otherwise it asks each IValueConverter
 * found in this assembly, which are created once on first use, and as a last resort calls
 * Convert.ChangeType. Interfaces and abstract types are created through Ioc.New, and all other
 * types through Activator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Plus;
using System.Reflection;

namespace System
{
    /// <summary>
    /// 反射協助類別
    /// </summary>
    public static class Reflectior
    {
        /// <summary>
        /// Memo of derived-type scans. On a cache miss, an empty dictionary is stored with an
        /// expiry one day ahead, so scans start over once it lapses. The same instance serves as
        /// the lock in FindDerivedTypes.
        /// </summary>
        private static IDictionary<string, IEnumerable<Type>> DerivedTypes
        {
            get
            {
                var cacheName = "ReflectionHelperDerivedTypes";
                var types = Cacher.GetCache<Dictionary<string, IEnumerable<Type>>>(cacheName);
                if (types == null)
                {
                    types = new Dictionary<string, IEnumerable<Type>>();
                    Cacher.SetCache(cacheName, types, DateTime.Now.AddDays(1));
                }
                return types;
            }
        }

        /// <summary>
        /// 呼叫方法
        /// </summary>
        /// <param name="source"></param>
        /// <param name="methodName"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static object Invoke(object source, string methodName, params object[] args)
        {
            // Uses the runtime type, so members declared on a subclass of the declared type are
            // found.
            var objType = source.GetType();
            return InvokeCore(objType, source, methodName, args);
        }

        /// <summary>
        /// The result is cast, not converted; a void method returns null, and casting that null to
        /// a value type throws.
        /// </summary>
        public static T Invoke<T>(object source, string methodName, params object[] args)
        {
            var soureType = source.GetType();
            return (T)InvokeCore(soureType, source, methodName, args);
        }

        public static object Invoke(MethodInfo method, params object[] args)
        {
            object instance = null;
            // An instance method runs on a new object of the reflected type, built without
            // arguments; a static method gets a null target.
            if (!method.IsStatic)
            {
                instance = GetInstance(method.ReflectedType);
            }
            return method.Invoke(instance, args);
        }

        /// <summary>
        /// 實體化類別
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="args"></param>
        /// <returns></returns>
        public static T GetInstance<T>(params object[] args)
        {
            return (T)GetInstance(typeof(T), args);
        }

        public static object GetInstance(Type type)
        {
            // The null becomes the params array itself, so Activator uses the parameterless
            // constructor.
            return GetInstance(type, null);
        }

        public static object GetInstance(Type type, params object[] args)
        {
            object instance;
            // Interfaces and abstract types cannot be constructed, so they go to Ioc.New with the
            // same arguments; concrete types use the constructor that matches the argument types.
            if (type.IsInterface || type.IsAbstract)
            {
                instance = Ioc.New(type, args);
            }
            else
            {
                instance = Activator.CreateInstance(type, args);
            }
            return instance;
        }

        /// <summary>
        /// 取屬性名字
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expr"></param>
        /// <returns></returns>
        public static string GetPropertyName<T>(Expression<Func<T, object>> expr)
        {
            // A value-type member such as x => x.Age is boxed to object, which wraps the member
            // access in a Convert node that is unwrapped here. x => x.Name has the member access
            // as its body. Any other body shape, such as a method call, throws
            // NullReferenceException.
            if (expr.Body.NodeType == ExpressionType.Convert)
            {
                return ((expr.Body as UnaryExpression).Operand as MemberExpression).Member.Name;
            }
            return (expr.Body as MemberExpression).Member.Name;
        }

        /// <summary>
        /// 取得屬性值
        /// </summary>
        /// <param name="source"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static object GetProperty(Type source, string propertyName, bool ignoreCase = false)
        {
            return GetPropertyCore(source, null, propertyName, ignoreCase);
        }

        /// <summary>
        /// 取得屬性值
        /// </summary>
        /// <param name="source"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static object GetProperty<T>(Type source, string propertyName, bool ignoreCase = false)
        {
            return (T)GetPropertyCore(source, null, propertyName, ignoreCase);
        }

        /// <summary>
        /// 取得屬性值
        /// </summary>
        /// <param name="source"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static object GetProperty(object source, string propertyName, bool ignoreCase = false)
        {
            return GetPropertyCore(source.GetType(), source, propertyName, ignoreCase);
        }

        /// <summary>
        /// 取得屬性值
        /// </summary>
        /// <param name="source"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static T GetProperty<T>(object source, string propertyName, bool ignoreCase = false)
        {
            return (T)GetPropertyCore(source.GetType(), source, propertyName, ignoreCase);
        }

        /// <summary>
        /// 設定屬性值
        /// </summary>
        /// <param name="source"></param>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static void SetProperty(object source, string propertyName, object value, bool convert = false)
        {
            var sourceType = source.GetType();
            // Looks for a public or non-public instance property on the runtime type; the property
            // must exist.
            var prop = sourceType.GetProperty(propertyName,
              BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (convert)
            {
                // With convert set, the value goes through ConvertValue, so a blank string becomes
                // null or the property type's default.
                value = ConvertValue(prop.PropertyType, value);
            }
            prop.SetValue(source, value, null);
        }

        /// <summary>
        /// 轉換值
        /// </summary>
        /// <param name="targetType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object ConvertValue(Type targetType, object value)
        {
            if (value is string)
            {
                if (string.IsNullOrWhiteSpace((string)value))
                {
                    value = null;
                }
            }
            if (value == null)
            {
                // A missing value becomes the target's default: 0 for int, false for bool, and
                // null for int? and for reference types.
                if (targetType.IsValueType)
                {
                    return Activator.CreateInstance(targetType);
                }
                else
                {
                    return null;
                }
            }
            // Values already assignable to the target are returned unchanged. Otherwise converters
            // are tried in discovery order, and the first one that returns true has already
            // replaced value through its ref parameter. BoolenConverter accepts only bool targets,
            // mapping "1" to true. NullableConverter accepts only Nullable<> targets, mapping "5"
            // to 5 for int?.
            if (value != null && !targetType.IsInstanceOfType(value))
            {
                //value內容不屬性property類型時,將值透過IValueConverter來轉換
                //因為目前如果有抽到,即break,所以注意如果要修改注入次序
                var convert = false;
                foreach (var converter in ValueConverters)
                {
                    if (converter.Convert(targetType, ref value))
                    {
                        convert = true;
                        break;
                    }
                }
                if (!convert)
                {
                    // Convert.ChangeType needs IConvertible and throws on failure; "abc" converted
                    // to int gives FormatException.
                    value = Convert.ChangeType(value, targetType);
                }
            }
            return value;
        }

        public static T ConvertValue<T>(this object value)
        {
            var targetType = typeof(T);
            return (T)ConvertValue(targetType, value);
        }

        /// <summary>
        /// 取得欄位值
        /// </summary>
        /// <param name="source"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static object GetField(object source, string fieldName, bool ignoreCase = false)
        {
            var type = source.GetType();
            // Searches public and non-public instance fields of the runtime type, optionally
            // ignoring case; the field must exist.
            var behavor = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | (ignoreCase ? BindingFlags.IgnoreCase : 0);
            return type.GetField(fieldName, behavor)
                .GetValue(source);
        }

        /// <summary>
        /// 取得欄位值
        /// </summary>
        /// <param name="source"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static T GetField<T>(object source, string fieldName)
        {
            var type = source.GetType();
            return (T)type.GetField(fieldName,
              BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
              .GetValue(source);
        }

        /// <summary>
        /// 設定欄位值
        /// </summary>
        /// <param name="source"></param>
        /// <param name="fieldName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static void SetField(object source, string fieldName, object value, bool convert = false)
        {
            var type = source.GetType();
            var field = type.GetField(fieldName,
              BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // Conversion here uses the field type's TypeDescriptor converter, not ConvertValue,
            // and only when the runtime types differ. If that converter cannot read the value's
            // type, the value is assigned unchanged. With convert set, value must not be null.
            if (convert)
            {
                var valueType = value.GetType();
                if (field.FieldType != valueType)
                {
                    var typeConvert = TypeDescriptor.GetConverter(field.FieldType);
                    if (typeConvert.CanConvertFrom(valueType))
                    {
                        value = typeConvert.ConvertFrom(value);
                    }
                }
            }
            field.SetValue(source, value);
        }

        /// <summary>
        /// 取得Method
        /// </summary>
        /// <param name="type"></param>
        /// <param name="methodName"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static MethodInfo GetMethod(Type type, string methodName, int? length = null)
        {
            MethodInfo method = null;
            // With no length, Type.GetMethod(name) sees only public members and throws
            // AmbiguousMatchException when the name is overloaded.
            if (length == null)
            {
                method = type.GetMethod(methodName);
            }
            else
            {
                var methods = type.GetMethods()
                    .Where(x => x.Name == methodName).ToArray();
                // A single candidate is returned even if its parameter count differs from length.
                // Among overloads, the first with exactly length parameters wins; if none has that
                // count, the result is null.
                if (methods.Length == 1)
                {
                    method = methods[0];
                }
                else
                {
                    foreach (var item in methods)
                    {
                        if (item.GetParameters().Length == length.Value)
                        {
                            method = item;
                            break;
                        }
                    }
                }
            }
            return method;
        }

        /// <summary>
        /// 取得Method
        /// </summary>
        /// <param name="type"></param>
        /// <param name="methodName"></param>
        /// <param name="generics"></param>
        /// <param name="arguemnts"></param>
        /// <returns></returns>
        public static MethodInfo GetMethod(Type type, string methodName, Type[] generics, Type[] arguemnts)
        {
            MethodInfo method = null;
            // With neither generics nor argument types given, this falls back to the plain name
            // lookup, with the same overload rule as above.
            if (generics == null && arguemnts == null)
            {
                method = type.GetMethod(methodName);
            }
            else
            {
                var methods = type.GetMethods()
                    .Where(x => x.Name == methodName).ToArray();
                // A single candidate skips the argument check and is closed with generics if it is
                // a generic definition.
                if (methods.Length == 1)
                {
                    method = methods[0];
                    if (method.IsGenericMethodDefinition && generics != null) method = method.MakeGenericMethod(generics);
                }
                else
                {
                    foreach (var item in methods)
                    {
                        var equal = true;
                        var parameters = item.GetParameters();
                        // When argument types are given, the parameter count must match exactly.
                        if (arguemnts != null && parameters.Length != arguemnts.Length) continue;
                        for (int i = 0; arguemnts != null && i < parameters.Length; i++)
                        {
                            var parameter = parameters[i];
                            // A bare type parameter such as T accepts any argument. A parameter
                            // that still contains type parameters, such as IEnumerable<T>, is
                            // compared in reverse: the requested type must be assignable from the
                            // open parameter type. A concrete parameter requires its type to be
                            // assignable from the requested type.
                            if (parameter.ParameterType.IsGenericParameter) continue;
                            if (parameter.ParameterType.ContainsGenericParameters ? !arguemnts[i].IsAssignableFrom(parameter.ParameterType) : !parameter.ParameterType.IsAssignableFrom(arguemnts[i]))
                            {
                                equal = false;
                                break;
                            }
                        }
                        // A generic candidate needs generics with the same number of type
                        // parameters and a passing argument check, and is then closed. A
                        // non-generic candidate is taken as soon as the check passes, so the order
                        // of GetMethods decides ties.
                        if (item.IsGenericMethod)
                        {
                            if (generics == null || item.GetGenericArguments().Length != generics.Length) continue;
                            if (!equal) continue;
                            method = item.MakeGenericMethod(generics);
                            break;
                        }
                        if (equal)
                        {
                            method = item;
                            break;
                        }
                    }
                }
            }
            return method;
        }

        public static IEnumerable<Assembly> GetAssemblies(bool containGAC = false, Func<Assembly, bool> finder = null)
        {
            var domain = AppDomain.CurrentDomain;
            // Dynamic assemblies are skipped before Location is read, because they do not support
            // it. The rest are kept only if their location contains the AppDomain cache path. When
            // no cache path is set it is empty, and every location contains it.
            var cachePath = domain.SetupInformation.CachePath ?? string.Empty;
            var assemblies = new List<Assembly>();
            foreach (var assembly in domain.GetAssemblies())
            {
                if (assembly.IsDynamic || !assembly.Location.Contains(cachePath)) continue;
                if (!containGAC && assembly.GlobalAssemblyCache) continue;
                if (finder != null && !finder(assembly)) continue;
                assemblies.Add(assembly);
            }

            return assemblies;
        }

        public static IEnumerable<Type> FindDerivedTypes(Type baseType, bool containGAC = false, bool findNonPublic = false, Func<Assembly, bool> filter = null)
        {
            return FindDerivedTypes(GetAssemblies(containGAC, filter), baseType, findNonPublic);
        }

        public static IEnumerable<Type> FindDerivedTypes(Assembly assembly, Type baseType, bool findNonPublic = false)
        {
            return FindDerivedTypes(new[] { assembly }, baseType, findNonPublic);
        }

        public static IEnumerable<Type> FindDerivedTypes(IEnumerable<Assembly> assemblies, Type baseType, bool findNonPublic)
        {
            var derivedTypes = DerivedTypes;
            // The lock covers both the lookup and the scan, so concurrent calls for one key scan
            // only once; it applies only to the dictionary currently in the cache.
            lock (derivedTypes)
            {
                IEnumerable<Type> types;
                // The key joins the assemblies' manifest module names (via Join), the base type's
                // full name and the flag. For example, it ends in "|<FullName>|False" when
                // findNonPublic is false.
                var key = assemblies.Join(x => x.ManifestModule.Name) + "|" + baseType.FullName + "|" + findNonPublic;
                if (!derivedTypes.TryGetValue(key, out types))
                {
                    var ts = new List<Type>();

                    foreach (var assembly in assemblies)
                    {
                        foreach (var type in assembly.GetTypes())
                        {
                            if (type == baseType) continue;
                            if ((type.IsNotPublic || type.IsNestedPrivate) && !findNonPublic) continue;
                            // An open generic base such as Repo<> is matched by walking the
                            // base-class chain. A closed or non-generic base uses
                            // IsAssignableFrom, which also accepts implementers of interfaces.
                            if (baseType.IsGenericTypeDefinition)
                            {
                                if (CheckGenericType(baseType, type))
                                {
                                    ts.Add(type);
                                }
                            }
                            else
                            {
                                if (baseType.IsAssignableFrom(type))
                                {
                                    ts.Add(type);
                                }
                            }
                        }
                    }

                    types = ts;

                    // The stored list is the same instance returned to this and every later caller
                    // for the same key.
                    derivedTypes.Add(key, ts);
                }
                return types;
            }
        }

        /// <summary>
        /// Climbs BaseType recursively and replaces each constructed generic base with its
        /// definition before comparing. For class IntRepo : Repo&lt;int&gt; with baseType
        /// Repo&lt;&gt;, IntRepo's base Repo&lt;int&gt; becomes Repo&lt;&gt; and matches. Only the
        /// class chain is followed, so implementing a generic interface alone does not match.
        /// </summary>
        private static bool CheckGenericType(Type baseType, Type type)
        {
            if (type == baseType)
            {
                return true;
            }
            else if (type.BaseType != null)
            {
                return CheckGenericType(baseType, type.BaseType.IsGenericType ? type.BaseType.GetGenericTypeDefinition() : type.BaseType);
            }
            return false;
        }

        #region 規則處理

        private static List<IValueConverter> valueConverter;

        private static List<IValueConverter> ValueConverters
        {
            get
            {
                if (valueConverter == null)
                {
                    var converters = new List<IValueConverter>();
                    //將有實作 IValueConverter 的物件轉換成 Instance 加入
                    foreach (var converter in FindDerivedTypes(typeof(Reflectior).Assembly, typeof(IValueConverter), false))
                    {
                        // Every type in this assembly assignable to IValueConverter is
                        // instantiated through GetInstance. The order FindDerivedTypes returns
                        // them in is the order ConvertValue tries them.
                        converters.Add(GetInstance(converter) as IValueConverter);
                    }
                    valueConverter = converters;
                }
                return valueConverter;
            }
        }

        #endregion 規則處理

        #region Material

        /// <summary>
        /// 呼叫方法
        /// </summary>
        /// <param name="source"></param>
        /// <param name="methodName"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private static object InvokeCore(Type sourceType, object source, string methodName, object[] args)
        {
            BindingFlags behavor = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo method;
            // If all arguments are non-null, their runtime types select the overload. A null
            // argument has no type, so the lookup falls back to the name alone, which throws
            // AmbiguousMatchException for overloaded names. Only instance methods are searched,
            // public or not.
            if (args != null && args.Length > 0 && !args.Contains(null))
            {
                method = sourceType.GetMethod(methodName, behavor, null, args.Select(x => x.GetType()).ToArray(), null);
            }
            else
            {
                method = sourceType.GetMethod(methodName, behavor);
            }
            if (method == null)
            {
                throw new InvalidOperationException("找不到Method:" + methodName);
            }
            // Exceptions thrown by the called method arrive wrapped in TargetInvocationException.
            return method.Invoke(source, args);
        }

        /// <summary>
        /// 取得屬性值/static欄位值
        /// </summary>
        /// <param name="source"></param>
        /// <param name="propertyName"></param>
        /// <param name="ignoreCase"></param>
        /// <returns></returns>
        private static object GetPropertyCore(Type type, object source, string propertyName, bool ignoreCase = false)
        {
            object result = null;
            var properties = propertyName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            // A null source means a static read; otherwise instance members are read. Public and
            // non-public members are both searched, and GetField together with GetProperty lets
            // InvokeMember read whichever kind of member the name refers to.
            var behavor = source == null ? (BindingFlags.Static | BindingFlags.Public) : (BindingFlags.Instance | BindingFlags.Public);
            behavor |= BindingFlags.Public | BindingFlags.NonPublic |
                (ignoreCase ? BindingFlags.IgnoreCase : BindingFlags.Default);
            behavor |= BindingFlags.GetField | BindingFlags.GetProperty;
            result = type.InvokeMember(properties[0], behavor, null, source, null);
            // Dotted paths are walked one member at a time on each intermediate value's runtime
            // type, switching to instance binding after the first step. "Owner.Address.City" reads
            // Owner, then Address, then City. Empty segments are dropped, and a null intermediate
            // value makes result.GetType() throw.
            for (int i = 1; i < properties.Length; i++)
            {
                type = result.GetType();
                source = result;
                behavor = (behavor & ~BindingFlags.Static) | BindingFlags.Instance;
                result = type.InvokeMember(properties[i], behavor, null, source, null);
            }
            return result;
        }

        #endregion Material
    }
}

#region 特殊型別處理 Json.net

namespace Newtonsoft.Json.Converters
{
    /// <summary>
    /// EntityWrapperWithoutRelationships 忽略顯示相關行為
    /// </summary>
    public class EntityIgnoreJsonConverter : Newtonsoft.Json.JsonConverter
    {
        /// <summary>
        /// Matches by type name only, so any one-parameter generic type with this name qualifies,
        /// whatever its namespace.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType.Name == "EntityWrapperWithoutRelationships`1";
        }

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            // Reading always gives null and writing always emits a JSON null, so such values carry
            // no content.
            return null;
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            writer.WriteValue((object)null);
        }
    }
}

#endregion 特殊型別處理 Json.net
