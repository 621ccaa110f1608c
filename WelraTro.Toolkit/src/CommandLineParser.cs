/*
 * Turns command-line arguments into values on an object of type T. BuildSwitchMap uses reflection
 * on T's public fields and properties to map lowercase switch names, aliases and positional names
 * to members. The generic Parse then feeds each argument through the non-generic Parse and
 * converts its value with GetValue before setting the member. The non-generic Parse splits the
 * arguments: '/name' is a switch, and any other argument is positional and named Unnamed0,
 * Unnamed1 and so on. Parsing stops with false at '/?' or at the first argument the handler
 * rejects.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Reflection;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Parses command line input into a structured set of values based
    /// on fields/properties defined
    /// </summary>
    // ReSharper disable once UnusedMember.Global
    public static class CommandLineParser
    {
        /// <summary>
        /// Keys are lowercase switch names, aliases or UnnamedN names; an alias key points to the
        /// same member as its name.
        /// </summary>
        private class SwitchMap : Dictionary<string, MemberInfo>
        {
        }

        /// <summary>
        /// Parses command line input based on the passed in 
        /// command-line input ('-switch=value' pairs).
        /// </summary>
        // ReSharper disable once UnusedMember.Global
        public static bool Parse<T>(string[] args, ref T result)
        {
            // Built again on every call, so a clash between member names or aliases throws
            // ArgumentException here, before any argument is read.
            SwitchMap map = BuildSwitchMap(typeof(T));

            // The value is boxed so reflection writes into one shared object; for a struct T the
            // changes exist only in this box until it is copied back.
            object refObject = result;
            var success = Parse(args, (string name, string value) =>
                {
                    // look up the member to set and infer its data type
                    if (!map.ContainsKey(name))
                    {
                        // An unknown switch ends the whole parse, and no later argument is looked
                        // at.
                        Console.WriteLine(string.Format("'{0}' is not a valid switch.", name));
                        return false;
                    }

                    MemberInfo mbr = map[name];
                    Type dataType;

                    object setValue = value;

                    // assign it to the result value
                    try
                    {
                        if (mbr is FieldInfo)
                        {
                            var field = (FieldInfo)mbr;
                            dataType = field.FieldType;
                            setValue = GetValue(setValue, dataType);
                            field.SetValue(refObject, setValue);
                        }
                        else
                        {
                            var prop = (PropertyInfo)mbr;
                            dataType = prop.PropertyType;
                            setValue = GetValue(setValue, dataType);
                            prop.SetValue(refObject, setValue, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Conversion and setter failures both land here; the value and error are
                        // printed and the parse stops.
                        Console.WriteLine(string.Format("'{0}' is not valid for switch {1}.",
                            Convert.ToString(value), name));
                        Console.WriteLine("Error: " + ex.Message);
                        return false;
                    }

                    return true;
                });
            // The box is copied back even when parsing failed, so members set before the failing
            // argument keep their new values.
            result = (T)refObject;

            return success;
        }

        /// <summary>
        /// Parses command line input based on the passed in 
        /// command-line input ('-switch=value' pairs).
        /// </summary>
        public static bool Parse(string[] args, Func<string, string, bool> argHandler)
        {
            int argCount = 0;
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                string name = null;
                string value = null;

                // get switch
                if (arg.StartsWith("/"))
                {
                    // '/?' returns false without a handler call, the same result a rejected
                    // argument gives.
                    if (arg == "/?")
                    {
                        return false;
                    }

                    // Switch names are lowercased, so matching is case-insensitive only against
                    // lowercase map keys. Names given in SwitchNameAttribute are lowercased
                    // when mapped.
                    name = arg.TrimStart('/').ToLower();

                    // A switch takes the next argument as its value only if it does not start with
                    // '/'; that argument is consumed and its quotes trimmed. For example, '/out
                    // "a.txt" /v' gives out=a.txt, then v with a null value.
                    if ((i + 1) < args.Length)
                    {
                        string nextValue = args[i + 1];

                        if (!nextValue.StartsWith("/"))
                        {
                            value = nextValue.Trim('"');
                            i++;
                        }
                    }
                }
                else
                {
                    // The count covers only positional arguments. For example, 'x /v y' gives
                    // Unnamed0=x and v=y, because y becomes the value of /v.
                    name = "Unnamed" + argCount++;
                    value = arg;
                }

                if (!argHandler(name, value))
                {
                    return false;
                }
            }

            return true;
        }

        #region Helpers

        /// <summary>
        /// Converts the raw text, which is null when a switch has no value, into the member's type.
        /// </summary>
        static object GetValue(object value, Type dataType)
        {
            // A bool member never reads the text, so '/flag false' still stores true, because
            // 'false' is consumed as the value of /flag.
            if (dataType == typeof(bool))
            {
                value = true; // if boolean, then present means true (i.e. /someFlag means true)
            }
            else if (dataType == typeof(Guid))
            {
                var guid = Guid.Empty;

                // Missing, empty or malformed text all give Guid.Empty instead of an error.
                if (!string.IsNullOrEmpty(value as string))
                {
                    try { guid = new Guid(value as string); }
                    catch { }
                }

                value = guid;
            }
            else if (dataType.IsEnum)
            {
                // Names match case-insensitively; a null or unknown name throws, and the caller
                // reports that value as invalid.
                value = Enum.Parse(dataType, value as string, true);
            }
            else
            {
                // No format provider is passed, so numbers and dates are read with the current
                // culture.
                value = Convert.ChangeType(value, dataType);
            }

            return value;
        }

        static SwitchMap BuildSwitchMap(Type type)
        {
            var map = new SwitchMap();

            // member switches
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
            FieldInfo[] fields = type.GetFields(flags | BindingFlags.SetField);
            PropertyInfo[] props = type.GetProperties(flags | BindingFlags.SetProperty);

            // Fields are added before properties, so when a property clashes with a field, the
            // exception is raised while the property is being added.
            MemberInfo[] members = fields;
            AddMembers(members, map);
            members = props;
            AddMembers(members, map);

            return map;
        }

        private static void AddMembers(MemberInfo[] members, SwitchMap map)
        {
            foreach (var mbrInfo in members)
            {
                // Members marked SwitchIgnore never get a key, so they cannot be set from the
                // command line.
                if (mbrInfo.GetCustomAttributes(typeof(SwitchIgnoreAttribute), false).Length > 0)
                {
                    continue;
                }

                string name = null;
                string alias = null;

                // get attributes
                var switchInfos = (SwitchNameAttribute[])mbrInfo.GetCustomAttributes(
                    typeof(SwitchNameAttribute), false);
                // With no attribute, the key is the lowercase member name. With neither Name nor
                // Alias, the key is 'Unnamed'+Order, so [SwitchName(1)] takes the second
                // positional argument. With Alias only, the keys are the member name and the
                // alias. With Name, the keys are that name and an optional alias.
                if (switchInfos.Length > 0)
                {
                    if (switchInfos[0].Name == null)
                    {
                        if (switchInfos[0].Alias == null)
                        {
                            name = "Unnamed" + switchInfos[0].Order;
                        }
                        else
                        {
                            name = mbrInfo.Name.ToLower();
                            alias = switchInfos[0].Alias.ToLower();
                        }
                    }
                    else
                    {
                        // An explicit Name is lowercased to match parsed names, which are
                        // lowercased.
                        name = switchInfos[0].Name.ToLower();
                        alias = switchInfos[0].Alias == null ? null : switchInfos[0].Alias.ToLower();
                    }
                }
                else
                {
                    name = mbrInfo.Name.ToLower();
                }

                // Nothing from the clashing member is added before the throw, but members added
                // earlier stay in the map.
                if (map.ContainsKey(name) || (alias != null && map.ContainsKey(alias)))
                {
                    // Substring(7) removes 'Unnamed' so that the message shows only the order
                    // number.
                    var errMsg = name.StartsWith("Unnamed")
                                     ? "Unnamed argument with order = " + name.Substring(7) + " already defined."
                                     : ("Argument " + name + (alias != null ? " or alias " + alias : null) +
                                        " already defined.");
                    throw new ArgumentException(errMsg);
                }

                map.Add(name, mbrInfo);
                if (alias != null)
                {
                    map.Add(alias, mbrInfo);
                }
            }
        }

        #endregion
    }
}
