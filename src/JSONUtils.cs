/*
 * Copies values between plain objects and SimpleJSON nodes by reflection. Loading walks the keys
 * of a JSON object and looks first for an instance field of that name, public or not, then for a
 * property. It converts the node to the member's type through SetClassFieldFromJSONNode or
 * SetClassPropertyFromJSONNode, and keys with no matching member are ignored. Saving goes the
 * other way and writes each non-null public member as its ToString text, so every saved value is a
 * string. The list builders at the end are also reached by name through reflection when a property
 * holds a list of enums.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class JSONUtils
{
    /// <summary>
    /// Names are matched exactly and case-sensitively. A key that names a field never reaches a
    /// property of the same name. The setters' return values are ignored, so an unsupported member
    /// type is skipped silently.
    /// </summary>
    public static void LoadFieldsAndPropertiesFromJSON<T>(T inTarget, SimpleJSON.JSONClass inClass)
    {
        // GetType gives the runtime type, so members of a derived object are found even when T is
        // a base type. Private fields declared in a base class are not returned with these flags.
        System.Type type = inTarget.GetType();

        foreach (KeyValuePair<string, SimpleJSON.JSONNode> item in inClass)
        {
            FieldInfo info = type.GetField(item.Key, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);

            if (info != null)
            {
                SetClassFieldFromJSONNode(inTarget, info, item.Value);
            }
            else
            {
                PropertyInfo propInfo = type.GetProperty(item.Key, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (propInfo != null)
                {
                    SetClassPropertyFromJSONNode(inTarget, propInfo, item.Value);
                }
            }
        }
    }

    public static void SetNodeFromFields<T>(SimpleJSON.JSONClass inTarget, T inSource)
    {
        System.Type type = inSource.GetType();

        // GetFields without flags returns only public fields, static ones included. For example, a
        // public int of 3 is written as "3", and a null field is left out of the node.
        FieldInfo[] fields = type.GetFields();

        foreach (FieldInfo item in fields)
        {
            object fieldValue = item.GetValue(inSource);
            if (fieldValue != null)
            {
                inTarget[item.Name] = fieldValue.ToString();
            }
        }
    }

    /// <summary>
    /// Writes public fields as SetNodeFromFields does, then public readable properties. A property
    /// sharing a field's name overwrites that field's entry.
    /// </summary>
    public static void SetNodeFromPublicFieldsAndProperties<T>(SimpleJSON.JSONClass inTarget, T inSource)
    {
        System.Type type = inSource.GetType();

        FieldInfo[] fields = type.GetFields();

        foreach (FieldInfo item in fields)
        {
            if (item.IsPublic)
            {
                // public field
                object fieldValue = item.GetValue(inSource);
                if (fieldValue != null)
                {
                    inTarget[item.Name] = fieldValue.ToString();
                }
            }
        }

        PropertyInfo[] properties = type.GetProperties();

        foreach (PropertyInfo item in properties)
        {
            if (item.GetGetMethod(false) != null)
            {
                // only public properties that have a public getter
                object propertyValue = item.GetValue(inSource, null);
                if (propertyValue != null)
                {
                    inTarget[item.Name] = propertyValue.ToString();
                }
            }
        }
    }

    // Returns false if value doesn't exist. Does not check for type conflicts.
    public static bool SetClassFieldFromJSONNode<T>(T inClass, FieldInfo inField, SimpleJSON.JSONNode inNode)
    {
        // Any null argument returns false without touching the field.
        if (inClass == null || inField == null || inNode == null)
        {
            return false;
        }

        System.Type type = inField.FieldType;

        // Types are compared exactly, so a nullable int or a double field matches no branch and is
        // left as it was.
        if (type == typeof(string))
        {
            inField.SetValue(inClass, inNode.Value);
            return true;
        }
        else if (type == typeof(int))
        {
            // Each scalar branch reads the node through the matching SimpleJSON accessor, e.g. a
            // node holding "42" sets an int field to 42.
            inField.SetValue(inClass, inNode.AsInt);
            return true;
        }
        else if (type == typeof(uint))
        {
            inField.SetValue(inClass, inNode.AsUint);
            return true;
        }
        else if (type == typeof(long))
        {
            inField.SetValue(inClass, inNode.AsLong);
            return true;
        }
        else if (type == typeof( float ))
        {
            inField.SetValue(inClass, inNode.AsFloat);
            return true;
        }
        else if (type == typeof(bool))
        {
            inField.SetValue(inClass, inNode.AsBool);
            return true;
        }
        else if (type == typeof(Vector3))
        {
            inField.SetValue(inClass, inNode.AsVector3);
            return true;
        }
        else if (type == typeof(Vector2))
        {
            inField.SetValue(inClass, inNode.AsVector2);
            return true;
        }
        else if (type == typeof(Color))
        {
            inField.SetValue(inClass, inNode.AsColor);
        }
        else if (type == typeof(Rect))
        {
            inField.SetValue(inClass, inNode.AsRect);
        }
        else if (type.IsEnum)
        {
            // Enum.Parse accepts a member name or numeric text and throws for anything else.
            inField.SetValue(inClass, System.Enum.Parse(type, inNode.Value));
        }

        return false;
    }

    public static bool SetClassPropertyFromJSONNode<T>(T inClass, PropertyInfo inProperty, SimpleJSON.JSONNode inNode)
    {
        // Uses the same null rule and scalar conversions as the field version, and handles more
        // types below.
        if (inClass == null || inProperty == null || inNode == null)
        {
            return false;
        }

        System.Type type = inProperty.PropertyType;

        if (type == typeof(string))
        {
            inProperty.SetValue(inClass, inNode.Value, null);
            return true;
        }
        else if (type == typeof(int) )
        {
            inProperty.SetValue(inClass, inNode.AsInt, null);
            return true;
        }
        else if (type == typeof(uint))
        {
            inProperty.SetValue(inClass, inNode.AsUint, null);
            return true;
        }
        else if (type == typeof(long))
        {
            inProperty.SetValue(inClass, inNode.AsLong, null);
            return true;
        }
        else if (type == typeof(float))
        {
            inProperty.SetValue(inClass, inNode.AsFloat, null);
            return true;
        }
        else if (type == typeof(bool))
        {
            inProperty.SetValue(inClass, inNode.AsBool, null);
            return true;
        }
        else if (type == typeof(Vector3))
        {
            inProperty.SetValue(inClass, inNode.AsVector3, null);
            return true;
        }
        else if (type == typeof(Vector2))
        {
            inProperty.SetValue(inClass, inNode.AsVector2, null);
            return true;
        }
        else if (type == typeof(Color))
        {
            inProperty.SetValue(inClass, inNode.AsColor, null);
        }
        else if (type == typeof(Rect))
        {
            inProperty.SetValue(inClass, inNode.AsRect, null);
        }
        else if (type == typeof(System.DateTime))
        {
            System.DateTime dateTime;

            // Date text that does not parse leaves the property unchanged, yet the branch still
            // returns true.
            if (System.DateTime.TryParse(inNode.Value, out dateTime))
            {
                inProperty.SetValue(inClass, dateTime, null);
            }

            return true;
        }
        else if (type == typeof(byte[]))
        {
            // The node text must be Base64, since Convert.FromBase64String throws otherwise.
            inProperty.SetValue(inClass, System.Convert.FromBase64String(inNode.Value), null);
            return true;
        }
        else if (type.IsEnum)
        {
            string value = inNode.Value;
            int intValue = 0;
            // Numeric text goes through Enum.ToObject without checking for a matching member, e.g.
            // "7" becomes the value 7 even if no member has it. A name must match a defined member
            // exactly.
            if (int.TryParse(value, out intValue))
            {
                // if the value is numeric
                inProperty.SetValue(inClass, System.Enum.ToObject(type, intValue), null);
                return true;
            }
            else
            {
                if (System.Enum.IsDefined(type, value))
                {
                    // if value is defined in the enum
                    inProperty.SetValue(inClass, System.Enum.Parse(type,value), null);
                    return true;
                }
            }
            // Reached only when the text is neither an integer nor a defined name. The property is
            // left unset and the method falls through to return false.
            Debug.LogError("'" + value + "' is not a valid value for an enum of type '" + type.ToString() + "'");
        }
        else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            // reflection overload
            SimpleJSON.JSONArray array = inNode.AsArray;
            // A node that is not an array sets nothing, but the branch still returns true.
            if (array != null)
            {
                System.Type genericType = type.GetGenericArguments()[0];
                if (genericType == typeof(string))
                {
                    var obj = MakeStringListFromJSONArray(array);
                    inProperty.SetValue(inClass, obj, null);
                }
                else if (genericType == typeof(int))
                {
                    var obj = MakeIntListFromJSONArray(array);
                    inProperty.SetValue(inClass, obj, null);
                }
                else if (genericType.IsEnum)
                {
                    // make the call to JSONUtils.MakeEnumListFromJSONArray<GenericTypeArg>
                    //  where GenericTypeArg is the type of the enum in the list
                    MethodInfo method = typeof(JSONUtils).GetMethod("MakeEnumListFromJSONArray");
                    MethodInfo generic = method.MakeGenericMethod(genericType);
                    // Invoked with a null target because the builder is static.
                    object obj = generic.Invoke(null, new object[] { array });
                    inProperty.SetValue(inClass, obj, null);
                }
                else if (genericType.IsValueType)
                {
                    // Value-type elements other than int and enums only log an error and leave the
                    // property unset.
                    Debug.LogError("Not Supported.");
                }
                else
                {
                    // make the call to JSONUtils.MakeListFromJSONArray<GenericTypeArg>
                    //  where GenericTypeArg is the type in the list
                    MethodInfo method = typeof(JSONUtils).GetMethod("MakeListFromJSONArray");
                    // MakeGenericMethod closes the builder found by name over the element type, so
                    // one builder serves every reference element type.
                    MethodInfo generic = method.MakeGenericMethod(genericType);
                    object obj = generic.Invoke(null, new object[] { array });
                    inProperty.SetValue(inClass, obj, null);
                }
            }

            return true;
        }
        else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
        {
            // reflection overload
            SimpleJSON.JSONClass obj = inNode.AsObject;
            // Only string keys are handled. A node that is not an object sets nothing, and the
            // branch still returns true.
            if (obj != null)
            {
                System.Type keyType = type.GetGenericArguments()[0];
                System.Type valueType = type.GetGenericArguments()[1];

                if (keyType == typeof(string))
                {
                    if (valueType == typeof(string))
                    {
                        Dictionary<string, string> dictionary = new Dictionary<string, string>();
                        foreach (KeyValuePair<string, SimpleJSON.JSONNode> item in obj)
                        {
                            // Each value is stored as its node's text, so a nested object or array
                            // becomes its Value string.
                            dictionary.Add(item.Key, item.Value.Value);
                        }

                        inProperty.SetValue(inClass, dictionary, null);
                    }
                    else
                    {
                        MethodInfo method = typeof(JSONUtils).GetMethod("MakeDictionaryFromJSONObject");
                        // The builder is closed over the key type, which is always string in this
                        // branch.
                        MethodInfo generic = method.MakeGenericMethod(keyType);
                        object obj2 = generic.Invoke(null, new object[] { obj });
                        inProperty.SetValue(inClass, obj2, null);
                    }
                }
                else
                {
                    Debug.LogError("not supported");
                }
            }

            return true;
        }

        // Types not listed above return false and leave the property unchanged.
        return false;
    }

    public static List<string> MakeStringListFromJSONArray(SimpleJSON.JSONArray inArray)
    {
        System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>(inArray.Count);

        foreach (SimpleJSON.JSONNode item in inArray)
        {
            // Each element contributes its text, e.g. [1,"a"] gives ["1","a"].
            result.Add(item.Value);
        }

        return result;
    }

    public static List<int> MakeIntListFromJSONArray(SimpleJSON.JSONArray inArray)
    {
        List<int> result = new List<int>(inArray.Count);

        foreach (SimpleJSON.JSONNode item in inArray)
        {
            // Each element goes through AsInt, e.g. [3,"4"] gives [3,4].
            result.Add(item.AsInt);
        }

        return result;
    }

    public static List<T> MakeEnumListFromJSONArray<T>(SimpleJSON.JSONArray inArray)
        where T : struct
    {
        List<T> result = new List<T>(inArray.Count);

        foreach (SimpleJSON.JSONNode item in inArray)
        {
            // Enum.Parse throws on the first element whose text names no member, so one bad entry
            // fails the whole list.
            T parsedEnumValue = (T)System.Enum.Parse(typeof(T), item.Value);
            result.Add(parsedEnumValue);
        }

        return result;
    }

    public static Dictionary<string, string> MakeStringDictionaryFromJSONObject(SimpleJSON.JSONClass inJSONObject)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();

        foreach (var item in inJSONObject)
        {
            // Each value goes through SimpleJSON's implicit string conversion, e.g. {"a":1} gives
            // the entry "a" to "1".
            result.Add(item.Key, item.Value);
        }

        return result;
    }
}
