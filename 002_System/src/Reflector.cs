/*
 * Calls methods, reads and writes properties and fields, creates instances and converts values,
 * all by name or Type through reflection. Dotted property paths are resolved by GetPropertyCore.
 * Method calls go through InvokeCore, or through the GetMethod overloads, which match by name,
 * parameter count or argument types. CreateInstance sends interfaces and abstract types to Ioc.New
 * and everything else to Activator. ConvertValue tries each IValueConverter implementation found
 * in this assembly before it falls back to Convert.ChangeType. FindDerivedTypes scans assemblies
 * chosen by GetAssemblies and keeps each result list in a cached dictionary that all callers share
 * under a lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Common.Logging;
using System.Plus;

namespace System
{
    public static class Reflector
    {
        static ILog logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Both GetMethod overloads use these flags, so static and instance methods are found,
        /// public or not.
        /// </summary>
        static BindingFlags methodBindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Filled on the first read of ValueConverters and never cleared afterwards.
        /// </summary>
        static List<IValueConverter> valueConverter;

        /// <summary>
        /// Each read fetches the dictionary from Cacher again. On a null result it stores a new
        /// empty dictionary that expires after one day, so cached type lists are rebuilt once that
        /// entry is gone.
        /// </summary>
        static Dictionary<string, IEnumerable<Type>> DerivedTypes
        {
            get
            {
                var cacheObject = Cacher.GetCache<Dictionary<string, IEnumerable<Type>>>("ReflectionHelperDerivedTypes");
                if (cacheObject == null)
                {
                    cacheObject = new Dictionary<string, IEnumerable<Type>>();
                    Cacher.SetCache("ReflectionHelperDerivedTypes", cacheObject, DateTime.Now.AddDays(1.00));
                }

                return cacheObject;
            }
        }

        /// <summary>
        /// Creates one instance of each IValueConverter type found in this assembly. The list order
        /// follows the type scan, and that order decides which converter wins in ConvertValue.
        /// </summary>
        static List<IValueConverter> ValueConverters
        {
            get
            {
                if (valueConverter == null)
                {
                    var converters = new List<IValueConverter>();

                    // findNonPublic is false, so non-public converter classes are not picked up.
                    var types = FindDerivedTypes(typeof(Reflector).Assembly, typeof(IValueConverter), false);
                    foreach (Type type in types)
                    {
                        IValueConverter converter = CreateInstance(type) as IValueConverter;
                        converters.Add(converter);
                    }
                    valueConverter = converters;
                }

                return valueConverter;
            }
        }

        /// <summary>
        /// Looks up instance methods only, public or non-public. With arguments, the overload must
        /// match the exact runtime type of each argument. Without arguments, or with a null one, the
        /// method is looked up by name alone, and Type.GetMethod then throws AmbiguousMatchException
        /// if several overloads share that name. If no method matches, InvalidOperationException is
        /// thrown.
        /// </summary>
        static object InvokeCore(Type sourceType, object source, string methodName, object[] args)
        {
            BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            MethodInfo method;

            if (args != null && args.Length > 0 && !args.Contains(null))
            {
                method = sourceType.GetMethod(methodName, bindingFlags, null, args.Select(x => x.GetType()).ToArray(), null);
            }
            else
            {
                method = sourceType.GetMethod(methodName, bindingFlags);
            }

            if (method == null)
            {
                throw new InvalidOperationException("找不到Method:" + methodName);
            }

            return method.Invoke(source, args);
        }

        /// <summary>
        /// 呼叫物件的方法
        /// </summary>
        /// <param name="source">物件</param>
        /// <param name="methodName">方法名稱</param>
        /// <param name="args">方法輸入參數</param>
        public static object Invoke(object source, string methodName, params object[] args)
        {
            // source must not be null, and its runtime type, not its declared type, decides which
            // method is found.
            var sourceType = source.GetType();
            return InvokeCore(sourceType, source, methodName, args);
        }

        /// <summary>
        /// 呼叫物件的方法
        /// </summary>
        public static T Invoke<T>(object source, string methodName, params object[] args)
        {
            var sourceType = source.GetType();
            // The result is cast directly to T, with no pass through ConvertValue.
            return (T)InvokeCore(sourceType, source, methodName, args);
        }

        /// <summary>
        /// For an instance method without a source, a new instance of method.ReflectedType, built
        /// without arguments, is used. For a static method, MethodInfo.Invoke ignores the target.
        /// </summary>
        public static object Invoke(object source, MethodInfo method, params object[] args)
        {
            if (!method.IsStatic && source == null)
            {
                source = CreateInstance(method.ReflectedType);
            }

            return method.Invoke(source, args);
        }

        /// <summary>
        /// 创建一个类型
        /// </summary>
        /// <typeparam name="T">代理类型</typeparam>
        /// <param name="type">类物件</param>
        /// <param name="args">输入参数</param>
        public static T CreateInstance<T>(string type, params object[] args)
        {
            // Type.GetType resolves assembly-qualified names, or plain names from this assembly
            // and mscorlib. Any other name gives null and leads to the ArgumentException.
            var targetType = Type.GetType(type);
            if (targetType == null)
            {
                throw new ArgumentException("找不到Type:{0}".FormatWith(type));
            }

            return (T)CreateInstance(targetType, args);
        }

        public static T CreateInstance<T>(params object[] args)
        {
            return (T)CreateInstance(typeof(T), args);
        }

        public static object CreateInstance(Type type)
        {
            // Passing null arguments makes Activator use the parameterless constructor.
            return CreateInstance(type, null);
        }

        public static object CreateInstance(Type type, params object[] args)
        {
            object value;
            // Activator cannot construct interfaces or abstract types, so these are handed to
            // Ioc.New with the same arguments.
            if (type.IsInterface || type.IsAbstract)
            {
                value = Ioc.New(type, args);
            }
            else
            {
                value = Activator.CreateInstance(type, args);
            }

            return value;
        }

        /// <summary>
        /// 取得属性名称
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T, object>> expr)
        {
            // A value-type member in a Func<T, object> is boxed, so the body is a Convert node.
            // For example, x => x.Id with an int Id gives Convert(x.Id), and "Id" is read from its
            // operand.
            if (expr.Body.NodeType == ExpressionType.Convert)
            {
                return (((UnaryExpression)expr.Body).Operand as MemberExpression).Member.Name;
            }

            // Reference-type members come through as a bare MemberExpression. Any other body makes
            // the as-cast null, and reading Member then throws NullReferenceException.
            return (expr.Body as MemberExpression).Member.Name;
        }

        /// <summary>
        /// The Type overloads pass a null source, so GetPropertyCore binds static members.
        /// </summary>
        public static object GetProperty(Type source, string propertyName, bool ignoreCase = false)
        {
            return GetPropertyCore(source, null, propertyName, ignoreCase);
        }

        /// <summary>
        /// 拿出物件的属性
        /// </summary>
        /// <typeparam name="T">属性型别</typeparam>
        /// <param name="source">物件</param>
        /// <param name="propertyName">属性名稱</param>
        public static T GetProperty<T>(Type source, string propertyName, bool ignoreCase = false)
        {
            return (T)GetPropertyCore(source, null, propertyName, ignoreCase);
        }

        /// <summary>
        /// 拿出物件的属性
        /// </summary>
        /// <param name="source">物件</param>
        /// <param name="propertyName">属性名稱</param>
        public static object GetProperty(object source, string propertyName, bool ignoreCase = false)
        {
            var sourceType = source.GetType();
            return GetPropertyCore(sourceType, source, propertyName, ignoreCase);
        }

        /// <summary>
        /// 拿出物件的属性
        /// </summary>
        /// <typeparam name="T">属性型别</typeparam>
        /// <param name="source">物件</param>
        /// <param name="propertyName">属性名稱</param>
        public static T GetProperty<T>(object source, string propertyName, bool ignoreCase = false)
        {
            var sourceType = source.GetType();
            return (T)GetPropertyCore(sourceType, source, propertyName, ignoreCase);
        }

        /// <summary>
        /// Walks a dotted path one segment at a time with InvokeMember, which reads whichever field
        /// or property has the name. For example, "Address.City" reads Address on source, then City
        /// on the returned object. The first segment is static when source is null; every later
        /// segment is an instance member of the previous value.
        /// </summary>
        static object GetPropertyCore(Type type, object source, string propertyName, bool ignoreCase = false)
        {
            object value = null;
            // Empty segments are dropped, so "A..B" acts like "A.B". A name that is empty or only
            // dots leaves no segments, and indexing the first one throws IndexOutOfRangeException.
            string[] properotyNames = propertyName.Split(new[] { '.' },
                StringSplitOptions.RemoveEmptyEntries);

            var bindingFlags = source == null ? BindingFlags.Static : BindingFlags.Instance;
            bindingFlags |= BindingFlags.Public | BindingFlags.NonPublic;
            if (ignoreCase) bindingFlags |= BindingFlags.IgnoreCase;
            // GetField together with GetProperty lets InvokeMember read a field or a property of
            // that name, whichever exists.
            bindingFlags |= BindingFlags.GetField | BindingFlags.GetProperty;

            value = type.InvokeMember(properotyNames[0], bindingFlags, null, source, null);
            for (int i = 1; i < properotyNames.Length; i++)
            {
                // A null intermediate value stops the walk with ArgumentNullException naming the
                // next segment. A null final value is simply returned.
                if (value == null) { throw new ArgumentNullException(properotyNames[i] + "取出的值是Null"); }

                // Each later segment is looked up on the runtime type of the previous value, so
                // members declared only on a derived type can still be reached.
                type = value.GetType();
                source = value;
                bindingFlags = (bindingFlags & ~BindingFlags.Static) | BindingFlags.Instance;
                value = type.InvokeMember(properotyNames[i], bindingFlags, null, source, null);
            }

            return value;
        }

        /// <summary>
        /// 設定物件屬性
        /// </summary>
        /// <param name="source">物件</param>
        /// <param name="propertyName">屬性名稱</param>
        /// <param name="value">屬性的值</param>
        public static void SetProperty(object source, string propertyName, object value, bool convert = false)
        {
            // Only instance properties are searched. An unknown name leaves property null, and the
            // next use of it throws NullReferenceException. With convert set, the value goes
            // through ConvertValue for the property's type.
            var sourceType = source.GetType();
            var property = sourceType.GetProperty(propertyName,
            BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);

            if (convert)
            {
                value = ConvertValue(property.PropertyType, value);
            }

            property.SetValue(source, value, null);
        }


        /// <summary>
        /// Blank strings count as null, and null becomes the default value of a value type or null
        /// otherwise; for example ConvertValue(typeof(int), " ") returns 0. A value the target type
        /// already accepts is returned unchanged. Otherwise the first converter that returns true
        /// wins, and if none does, Convert.ChangeType is used, which throws InvalidCastException
        /// for values that are not IConvertible.
        /// </summary>
        public static object ConvertValue(Type targetType, object value)
        {
            if (value is string && string.IsNullOrWhiteSpace((string)value))
            {
                value = null;
            }

            if (value == null)
            {
                if (targetType.IsValueType)
                {
                    // Activator.CreateInstance on a value type gives its zero value, for example 0
                    // for int or false for bool.
                    return Activator.CreateInstance(targetType);
                }
                else
                {
                    return null;
                }
            }

            if (value != null && !targetType.IsInstanceOfType(value))
            {
                bool converted = false;
                foreach (var converter in ValueConverters)
                {
                    // Each converter gets the value by ref and replaces it only when it returns
                    // true.
                    if (converter.Convert(targetType, ref value))
                    {
                        converted = true;
                        break;
                    }
                }

                if (!converted)
                {
                    value = Convert.ChangeType(value, targetType);
                }
            }

            return value;
        }

        /// <summary>
        /// Extension form, so a call such as "5".ConvertValue&lt;int&gt;() goes through the same
        /// chain.
        /// </summary>
        public static T ConvertValue<T>(this object value)
        {
            var targetType = typeof(T);
            return (T)ConvertValue(targetType, value);
        }



        /// <summary>
        /// 拿出物件的属性
        /// </summary>
        /// <param name="source">物件</param>
        /// <param name="fieldName">属性名稱</param>
        public static object GetField(object source, string fieldName, bool ignoreCase = false)
        {
            // Only instance fields are searched, public or non-public. An unknown name makes
            // GetField return null, and GetValue then throws NullReferenceException.
            var sourceType = source.GetType();
            return sourceType.GetField(fieldName,
                BindingFlags.NonPublic |
                BindingFlags.Instance |
                BindingFlags.Public | (ignoreCase ? BindingFlags.IgnoreCase : 0)
                ).GetValue(source);
        }



        /// <summary>
        /// 拿出物件的属性
        /// </summary>
        /// <param name="source">物件</param>
        /// <param name="fieldName">属性名稱</param>
        public static T GetField<T>(object source, string fieldName)
        {
            // Same lookup as GetField, but case-sensitive and cast directly to T.
            var sourceType = source.GetType();
            return (T)sourceType.GetField(fieldName,
            BindingFlags.NonPublic | BindingFlags.Public |
            BindingFlags.Instance).GetValue(source);
        }

        /// <summary>
        /// 設定物件屬性
        /// </summary>
        /// <param name="source">物件</param>
        /// <param name="fieldName">屬性名稱</param>
        /// <param name="value">屬性的值</param>
        public static void SetField(object source, string fieldName, object value, bool convert = false)
        {
            // With convert set, a TypeDescriptor converter for the field type is used only when it
            // accepts the value's type. Otherwise the value is passed unchanged to
            // FieldInfo.SetValue. A null value with convert set throws at value.GetType().
            var sourceType = source.GetType();
            var field = sourceType.GetField(fieldName,
                       BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

            if (convert)
            {
                var valueType = value.GetType();
                if (field.FieldType != valueType)
                {
                    var converter = TypeDescriptor.GetConverter(field.FieldType);
                    if (converter.CanConvertFrom(valueType))
                    {
                        value = converter.ConvertFrom(value);
                    }
                }
            }

            field.SetValue(source, value);
        }

        /// <summary>
        /// Without length, Type.GetMethod finds the method by name alone. With length, a method
        /// that is the only one of that name is returned whatever its parameter count. When there
        /// are several, the first overload with exactly length parameters is returned, or null if
        /// none has that many.
        /// </summary>
        public static MethodInfo GetMethod(Type type, string methodName, int? length = null)
        {
            MethodInfo finalMethod = null;
            if (length == null)
            {
                finalMethod = type.GetMethod(methodName, methodBindingFlags);
            }
            else
            {
                MethodInfo[] methods = type.GetMethods(methodBindingFlags).Where(x => x.Name == methodName).ToArray();
                if (methods.Length == 1)
                {
                    finalMethod = methods[0];
                }
                else
                {
                    foreach (MethodInfo methodInfo in methods)
                    {
                        if (methodInfo.GetParameters().Length == length.Value)
                        {
                            finalMethod = methodInfo;
                            break;
                        }
                    }
                }
            }

            return finalMethod;
        }

        /// <summary>
        /// Only when both generics and arguemnts are null is the plain name lookup used. A method
        /// that is the only one of its name is returned without checking its arguments, made with
        /// generics when it is generic. Otherwise
        /// each overload with the same parameter count is checked one position at a time (any
        /// overload when arguemnts is null), and generic overloads are skipped when generics is
        /// null or its length differs from their number of generic arguments.
        /// The first overload that passes is returned, or null if none does.
        /// </summary>
        public static MethodInfo GetMethod(Type type, string methodName, Type[] generics, Type[] arguemnts)
        {
            MethodInfo finalMethod = null;

            if (generics == null && arguemnts == null)
            {
                finalMethod = type.GetMethod(methodName, methodBindingFlags);
            }
            else
            {
                MethodInfo[] methods = type.GetMethods(methodBindingFlags).Where(x => x.Name == methodName).ToArray();
                if (methods.Length == 1)
                {
                    finalMethod = methods[0];
                    if (finalMethod.IsGenericMethodDefinition && generics != null) finalMethod = finalMethod.MakeGenericMethod(generics);
                }
                else
                {
                    foreach (MethodInfo methodInfo in methods)
                    {
                        bool isOk = true;
                        var ps = methodInfo.GetParameters();
                        if (arguemnts == null || ps.Length == arguemnts.Length)
                        {
                            for (int i = 0; arguemnts != null && i < ps.Length; i++)
                            {
                                var p = ps[i];
                                // A position matches if the parameter is a generic parameter, if
                                // the parameter type accepts the requested type, or, for a
                                // parameter type built on generic parameters, if the requested
                                // type is assignable from it. For example, a requested
                                // typeof(string) matches an object parameter, and a requested
                                // typeof(IEnumerable) matches an IEnumerable<T> parameter.
                                if (p.ParameterType.IsGenericParameter || (p.ParameterType.ContainsGenericParameters ? arguemnts[i].IsAssignableFrom(p.ParameterType) : p.ParameterType.IsAssignableFrom(arguemnts[i])))
                                    continue;

                                isOk = false;
                                break;
                            }

                            if (methodInfo.IsGenericMethod)
                            {
                                if (generics == null || methodInfo.GetGenericArguments().Length != generics.Length)
                                {
                                    continue;
                                }
                            }

                            if (isOk)
                            {
                                finalMethod = methodInfo.IsGenericMethod ? methodInfo.MakeGenericMethod(generics) : methodInfo;
                                break;
                            }
                        }
                    }
                }
            }

            return finalMethod;
        }

        /// <summary>
        /// Keeps loaded assemblies that are not dynamic, whose Location contains the domain's
        /// CachePath, that are outside the GAC unless containGAC is true, and that pass finder when
        /// one is given.
        /// </summary>
        public static IEnumerable<Assembly> GetAssemblies(bool containGAC = false, Func<Assembly, bool> finder = null)
        {
            var domain = AppDomain.CurrentDomain;
            var binPath = domain.SetupInformation.CachePath ?? String.Empty;
            var assemblies = new List<System.Reflection.Assembly>();
            var targetAssemblies = domain.GetAssemblies();
            foreach (var assembly in targetAssemblies)
            {
                // Dynamic assemblies are skipped before Location is read, because they have no
                // file location.
                if (assembly.IsDynamic) continue;
                if (!assembly.Location.Contains(binPath)) continue;
                if (!containGAC && assembly.GlobalAssemblyCache) continue;

                if (finder == null || finder(assembly))
                {
                    assemblies.Add(assembly);
                }
            }
            return assemblies;
        }

        /// <summary>
        /// filter is passed to GetAssemblies as the finder.
        /// </summary>
        public static IEnumerable<Type> FindDerivedTypes(Type baseType, bool containGAC = false, bool findNonPublic = false, Func<Assembly, bool> filter = null)
        {
            var assemblies = GetAssemblies(containGAC, filter);
            return FindDerivedTypes(assemblies, baseType, findNonPublic);
        }

        public static IEnumerable<Type> FindDerivedTypes(Assembly assembly, Type baseType, bool findNonPublic = false)
        {
            return FindDerivedTypes(new[] { assembly }, baseType, findNonPublic);
        }

        /// <summary>
        /// The cache key joins the assemblies' module file names with commas, then adds the base
        /// type's full name and findNonPublic; for example
        /// "Core.dll,Web.dll|System.Plus.IValueConverter|False". Every caller with that key
        /// receives the same List instance.
        /// </summary>
        public static IEnumerable<Type> FindDerivedTypes(IEnumerable<Assembly> assemblies, Type baseType, bool findNonPublic)
        {
            var derivedTypes = DerivedTypes;
            lock (derivedTypes)
            {
                try
                {
                    var key = assemblies.Join(x => x.ManifestModule.Name) + "|" + baseType.FullName + "|" + findNonPublic;

                    IEnumerable<Type> values;
                    if (!derivedTypes.TryGetValue(key, out values))
                    {
                        var list = new List<Type>();

                        foreach (var assembly in assemblies)
                        {
                            var types = assembly.GetTypes();
                            foreach (Type type in types)
                            {
                                // The base type itself is left out, but abstract types and
                                // interfaces that derive from it are included.
                                if (type == baseType) continue;
                                // Nested types with other visibilities, such as nested internal,
                                // pass this check, because nested types report IsNotPublic as
                                // false.
                                if ((type.IsNotPublic || type.IsNestedPrivate) && !findNonPublic) continue;

                                // An open generic base such as Repository<> is not assignable from
                                // a closed subclass, so CheckGenericType compares generic type
                                // definitions along the base chain instead.
                                if (baseType.IsGenericTypeDefinition)
                                {
                                    if (CheckGenericType(baseType, type))
                                    {
                                        list.Add(type);
                                    }
                                }
                                else if (baseType.IsAssignableFrom(type))
                                {
                                    list.Add(type);
                                }
                            }
                        }
                        values = list;
                        derivedTypes.Add(key, list);
                    }

                    return values;
                }
                catch (ReflectionTypeLoadException ex)
                {
                    foreach (Exception loaderException in ex.LoaderExceptions)
                    {
                        logger.Error("FindDerivedTypes", loaderException);
                    }
                    throw;
                }
                catch (Exception ex)
                {
                    logger.Error("FindDerivedTypes", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Walks base classes only, not interfaces. For example, with UserRepo :
        /// Repository&lt;User&gt; and baseType Repository&lt;&gt;, the base Repository&lt;User&gt;
        /// is generic, so the walk recurses with its definition Repository&lt;&gt;, which equals
        /// baseType and returns true. A base class that is not generic is walked as it is.
        /// </summary>
        private static bool CheckGenericType(Type baseType, Type type)
        {
            if (type == baseType)
            {
                return true;
            }

            if (type.BaseType != null)
            {
                return CheckGenericType(baseType, type.BaseType.IsGenericType ? type.BaseType.GetGenericTypeDefinition() : type.BaseType);
            }

            return false;
        }
    }
}
