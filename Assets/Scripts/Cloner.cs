// Deep copies of profiles: the profile, its progress, items and collections are copied; engine
// objects, configs and match objects are shared.
using System;
using System.Collections;
using System.Reflection;

public static class Cloner
{
    /// <summary>
    /// MemberwiseClone is protected on object, so it is fetched once by reflection to shallow-copy
    /// instances of the listed types.
    /// </summary>
    private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

    public static T Clone<T>(T source)
    {
        return (T)Copy(source);
    }

    private static object Copy(object source)
    {
        if (source == null)
        {
            return null;
        }
        Type type = source.GetType();
        if (source is IDictionary)
        {
            // A new dictionary of the same type needs a parameterless constructor; keys are kept
            // as they are and only values are deep-copied.
            var copy = (IDictionary)Activator.CreateInstance(type);
            foreach (DictionaryEntry entry in (IDictionary)source)
            {
                copy[entry.Key] = Copy(entry.Value);
            }
            return copy;
        }
        // Arrays are IList but are excluded here, so they fall through and are returned shared.
        if (source is IList && !type.IsArray)
        {
            var copy = (IList)Activator.CreateInstance(type);
            foreach (object item in (IList)source)
            {
                copy.Add(Copy(item));
            }
            return copy;
        }
        // Only these three types get field-by-field copies; every other object is returned as it
        // is.
        if (type == typeof(SessionPlayer) || type == typeof(SessionProgress) || type == typeof(Artifact))
        {
            object copy = memberwiseClone.Invoke(source, null);
            // DeclaredOnly while walking up the base types visits each field once, private
            // base-class fields included.
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(copy, Copy(field.GetValue(source)));
                }
            }
            return copy;
        }
        return source;
    }
}
