/*
 * Holds a tree of plist values in memory and converts it to and from plist XML. LoadFromString
 * parses with XDocument and turns each element into a .NET value through the recursive ReadValue,
 * and SaveToString reverses this through WriteValue inside a plist root with a UTF-8 declaration.
 * The typed getters all go through GetValueForPath and then coerce what they find. The setters go
 * through SetValueForPath, which builds any missing dictionaries on the way. Because paths split
 * on '/', a key that itself contains '/' cannot be reached through them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

/// <summary>
/// A property list: a dictionary whose values are strings, integers, reals, booleans, dates,
/// arrays (ArrayList) and nested dictionaries (GameEnginePropertyList), read from and written to
/// the plist XML format. Keys given to the get and set calls may be paths such as "Ads/Pacing"
/// that go down through nested dictionaries. A missing key gives the default.
/// </summary>
public class GameEnginePropertyList
{
    /// <summary>
    /// Holds strings, int, long, double, bool, DateTime, ArrayList and nested lists. WriteValue
    /// writes them out in this dictionary's enumeration order.
    /// </summary>
    Dictionary<string, object> values = new Dictionary<string, object>();

    public static GameEnginePropertyList LoadFromString(string xml)
    {
        XmlReaderSettings settings = new XmlReaderSettings();
        // Plist files usually carry a DOCTYPE, and the reader's default setting throws on one;
        // Ignore lets it skip the DTD.
        settings.DtdProcessing = DtdProcessing.Ignore;
        using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
        {
            XDocument document = XDocument.Load(reader);
            XElement root = document.Root;
            // A plist root is unwrapped to its first child element, and any other root is read as
            // the top value itself. An empty plist yields null and then the FormatException below.
            XElement dict = root.Name.LocalName == "plist" ? FirstElement(root) : root;
            GameEnginePropertyList plist = ReadValue(dict) as GameEnginePropertyList;
            if (plist == null)
                throw new FormatException("plist: the top value is not a dict");
            return plist;
        }
    }

    public static GameEnginePropertyList LoadFromFile(string path)
    {
        return LoadFromString(File.ReadAllText(path));
    }

    string SaveToString()
    {
        XElement plistElement = new XElement("plist", new XAttribute("version", "1.0"), WriteValue(this));
        XDocument document = new XDocument(new XDeclaration("1.0", "UTF-8", null), plistElement);
        using (Utf8StringWriter writer = new Utf8StringWriter())
        {
            document.Save(writer);
            return writer.ToString();
        }
    }

    public void SaveToFile(string path)
    {
        File.WriteAllText(path, SaveToString());
    }

    class Utf8StringWriter : StringWriter
    {
        /// <summary>
        /// XDocument.Save writes the writer's encoding into the declaration, and a plain
        /// StringWriter reports UTF-16; this makes it say UTF-8.
        /// </summary>
        public override Encoding Encoding { get { return Encoding.UTF8; } }
    }

    static XElement FirstElement(XElement parent)
    {
        // Returns the first child element, skipping text and comments.
        foreach (XElement child in parent.Elements())
            return child;
        return null;
    }

    static object ReadValue(XElement element)
    {
        if (element == null)
            return null;
        switch (element.Name.LocalName)
        {
            case "dict":
                GameEnginePropertyList dict = new GameEnginePropertyList();
                string key = null;
                // Each key pairs with the next value element. A key followed by another key is
                // replaced, a value with no pending key is dropped, and a repeated key keeps its
                // later value.
                foreach (XElement child in element.Elements())
                {
                    if (child.Name.LocalName == "key")
                    {
                        key = child.Value;
                    }
                    else if (key != null)
                    {
                        dict.values[key] = ReadValue(child);
                        key = null;
                    }
                }
                return dict;
            case "array":
                ArrayList array = new ArrayList();
                foreach (XElement child in element.Elements())
                {
                    array.Add(ReadValue(child));
                }
                return array;
            case "string":
                return element.Value;
            case "integer":
                // For example, "42" comes back as int 42 and "3000000000" as long. Text beyond the
                // long range throws from long.Parse.
                long number = long.Parse(element.Value.Trim(), CultureInfo.InvariantCulture);
                if (number >= int.MinValue && number <= int.MaxValue)
                    return (int)number;
                return number;
            case "real":
                return double.Parse(element.Value.Trim(), CultureInfo.InvariantCulture);
            case "true":
                return true;
            case "false":
                return false;
            case "date":
                // The text is read as UTC and turned into local time; WriteValue converts it back
                // to UTC, so the instant survives but fractions of a second are dropped.
                return DateTime.Parse(element.Value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal).ToLocalTime();
            default:
                throw new FormatException("plist: unknown element " + element.Name.LocalName);
        }
    }

    static XElement WriteValue(object value)
    {
        if (value is GameEnginePropertyList)
        {
            XElement dict = new XElement("dict");
            foreach (KeyValuePair<string, object> pair in ((GameEnginePropertyList)value).values)
            {
                dict.Add(new XElement("key", pair.Key));
                dict.Add(WriteValue(pair.Value));
            }
            return dict;
        }
        // Checked after the dictionary case, so an ArrayList or any other IList becomes an array
        // element.
        if (value is IList)
        {
            XElement array = new XElement("array");
            foreach (object item in (IList)value)
            {
                array.Add(WriteValue(item));
            }
            return array;
        }
        if (value is bool)
            return new XElement((bool)value ? "true" : "false");
        if (value is int || value is long || value is short || value is byte)
            return new XElement("integer", Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
        if (value is float || value is double)
            return new XElement("real", Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
        if (value is DateTime)
            return new XElement("date", ((DateTime)value).ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture));
        // Any other type is written as its ToString text, and null becomes an empty string that
        // reads back as "" rather than null.
        return new XElement("string", value == null ? string.Empty : value.ToString());
    }

    /// <summary>
    /// The value at a path of keys separated by '/', or defaultValue when a key on the way is
    /// missing. Dictionaries come back as GameEnginePropertyList, arrays as ArrayList.
    /// </summary>
    public object GetValueForPath(string path, object defaultValue = null)
    {
        GameEnginePropertyList dict = this;
        // For "Ads/Pacing", the loop steps into the dictionary under "Ads", then "Pacing" is
        // looked up there. A non-dictionary value on the way gives defaultValue.
        string[] keys = path.Split('/');
        for (int i = 0; i < keys.Length - 1; i++)
        {
            object inner;
            if (!dict.values.TryGetValue(keys[i], out inner))
                return defaultValue;
            dict = inner as GameEnginePropertyList;
            if (dict == null)
                return defaultValue;
        }
        object value;
        if (!dict.values.TryGetValue(keys[keys.Length - 1], out value))
            return defaultValue;
        // A stored null comes back as null, not as defaultValue.
        return value;
    }

    /// <summary>
    /// Stores value at a path of keys, making the dictionaries on the way that are missing.
    /// </summary>
    void SetValueForPath(string path, object value)
    {
        GameEnginePropertyList dict = this;
        string[] keys = path.Split('/');
        for (int i = 0; i < keys.Length - 1; i++)
        {
            object inner;
            GameEnginePropertyList innerDict = null;
            if (dict.values.TryGetValue(keys[i], out inner))
                innerDict = inner as GameEnginePropertyList;
            // A non-dictionary value on the way is replaced by a new empty dictionary, discarding
            // that value.
            if (innerDict == null)
            {
                innerDict = new GameEnginePropertyList();
                dict.values[keys[i]] = innerDict;
            }
            dict = innerDict;
        }
        dict.values[keys[keys.Length - 1]] = value;
    }

    static bool IsNumber(object value)
    {
        // Covers the number types that ReadValue and the setters produce.
        return value is int || value is long || value is double;
    }

    public bool getBool(string key, bool defaultValue = false)
    {
        // No default is passed, so a missing key and a stored null both fall through to
        // defaultValue.
        object value = GetValueForPath(key);
        if (value is bool)
            return (bool)value;
        if (IsNumber(value))
            return Convert.ToDouble(value) != 0;
        bool parsed;
        // bool.TryParse accepts "true" and "false" in any case; "1" is not accepted and gives
        // defaultValue.
        if (value is string && bool.TryParse((string)value, out parsed))
            return parsed;
        return defaultValue;
    }

    public int getInt(string key, int defaultValue = 0)
    {
        object value = GetValueForPath(key);
        // Convert.ToInt32 rounds a double to the nearest integer with ties to even (2.5 gives 2,
        // 3.5 gives 4). A long outside the int range throws OverflowException.
        if (IsNumber(value))
            return Convert.ToInt32(value);
        int parsed;
        if (value is string && int.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
            return parsed;
        return defaultValue;
    }

    public float getFloat(string key, float defaultValue = 0f)
    {
        object value = GetValueForPath(key);
        // Narrowing a long or double to float may lose precision.
        if (IsNumber(value))
            return Convert.ToSingle(value);
        float parsed;
        if (value is string && float.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
            return parsed;
        return defaultValue;
    }

    public string getString(string key, string defaultValue = null)
    {
        object value = GetValueForPath(key);
        if (value is string)
            return (string)value;
        if (IsNumber(value) || value is bool)
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        return defaultValue;
    }

    public DateTime getDate(string key, DateTime defaultValue)
    {
        object value = GetValueForPath(key);
        if (value is DateTime)
            return (DateTime)value;
        return defaultValue;
    }

    public void setBool(string key, bool value)
    {
        SetValueForPath(key, value);
    }

    public void setInt(string key, int value)
    {
        SetValueForPath(key, value);
    }

    public void setString(string key, string value)
    {
        SetValueForPath(key, value);
    }

    public void setDate(string key, DateTime value)
    {
        SetValueForPath(key, value);
    }
}
