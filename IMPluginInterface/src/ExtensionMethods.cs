using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using IMPluginInterface;
using FastMember;
using Newtonsoft.Json;
using InputMapperIcons;

namespace IMPluginInterface
{
    /// <summary>
    /// Extension methods class
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Two static caches keyed by runtime type. Both are filled in the same
        /// BuildDeviceStateChannelCache call and never cleared.
        /// </summary>
        private static Dictionary<Type, Dictionary<string, PropertyInfo>> channelCache = new Dictionary<Type, Dictionary<string, PropertyInfo>>();
        private static Dictionary<Type, TypeAccessor> TypeAccessorCache = new Dictionary<Type, TypeAccessor>();

        /// <summary>
        /// Throws KeyNotFoundException when ChannelName is not a public property of the state's
        /// type.
        /// </summary>
        public static PropertyInfo FastChannelLookup(this IDeviceState dstate, string ChannelName)
        {
            if (!channelCache.ContainsKey(dstate.GetType()))
            {
                dstate.BuildDeviceStateChannelCache();
            }

            return channelCache[dstate.GetType()][ChannelName];
        }

        /// <summary>
        /// Call only for a type not yet cached: both Add calls throw if the type is already
        /// present, which is why every caller checks first.
        /// </summary>
        public static void BuildDeviceStateChannelCache(this IDeviceState dstate)
        {
            var channelDictionary = new Dictionary<string, PropertyInfo>();

            foreach (var prop in dstate.GetType().GetProperties())
            {
                // Add throws if two properties returned by GetProperties share a name.
                channelDictionary.Add(prop.Name, prop);
            }

            //add channel dict
            channelCache.Add(dstate.GetType(), channelDictionary);

            //add fast member dict
            TypeAccessorCache.Add(dstate.GetType(), TypeAccessor.Create(dstate.GetType()));
        }
        /// <summary>
        /// Returns the cached dictionary itself, shared by every instance of the type.
        /// </summary>
        public static Dictionary<string, PropertyInfo> GetChannels(this IDeviceState dstate)
        {
            if (!channelCache.ContainsKey(dstate.GetType()))
            {
                dstate.BuildDeviceStateChannelCache();
            }

            return channelCache[dstate.GetType()];
        }

        /// <summary>
        /// Returns Default for a null state, an unknown channel, or any exception during the read.
        /// It never throws.
        /// </summary>
        public static object GetChannelValue(this IDeviceState dstate, string ChannelName, object Default = null)
        {
            if (dstate == null)
            {
                return Default;
            }
            try
            {
                if (!TypeAccessorCache.ContainsKey(dstate.GetType()))
                {
                    dstate.BuildDeviceStateChannelCache();
                }

                //check existance
                if (dstate.GetType().GetProperties().Count(p => p.Name == ChannelName) > 0)
                {
                    return TypeAccessorCache[dstate.GetType()][dstate, ChannelName];
                }
                else
                {
                    return Default;
                }
            }
            catch
            {
                return Default;
            }
        }
        /// <summary>
        /// Unlike GetChannelValue, this throws on a null state or an unknown channel name. A
        /// non-null Value must already be assignable to the property type, because no conversion is
        /// done.
        /// </summary>
        public static void SetChannelValue(this IDeviceState dstate, string ChannelName, object Value)
        {
            if (!TypeAccessorCache.ContainsKey(dstate.GetType()))
            {
                dstate.BuildDeviceStateChannelCache();
            }

            if (Value == null)
            {
                //init here
                TypeAccessorCache[dstate.GetType()][dstate, ChannelName] = Activator.CreateInstance(channelCache[dstate.GetType()][ChannelName].PropertyType);
            }
            else
            {
                TypeAccessorCache[dstate.GetType()][dstate, ChannelName] = Value;
            }
        }

        /// <summary>
        /// Clears all listeners on the target. WARNING Only use when absolutely necessary.
        /// Does not work for events of the form public event EventHandler Event2 { add { } remove { } }
        /// 
        /// Warning Taken from Stackoverflow:
        ///  CAVEATS (for this, probably won't work for you, read below) 
        ///  Only clears events of the given object. Events set in descendant classes with the same name will not be
        ///  cleared (you could sort of get around this by applying ClearEventInvocations to every type in 
        /// the inheritance tree of the object, but that seems kinda ugly to me, plus I'm not sure about any other 
        /// unforeseen consequences of doing that). If we named a local event inside Control with the same name as 
        /// one in a derived class then you would have an issue.  
        /// Does not clear events where the event field is defined somewhere in the inheritance 
        /// tree of the object but the object does not define it's own event field. Won't clear an event on Control
        /// called OnCoolEvent because that event is not actually defined in Control, but instead Control has a field
        /// that is assigned with the EVENT_ThatOneEventIWant(ie. EVENT_COOL_EVENT) key. This is an issue
        /// because this is a common situation. Event fields don't have to use the EVENT_ prefix; 
        /// Control could have just done "new EventHandler<EventArgs>("COOL_EVENT")" instead of using EVENT_COOL_EVENT, 
        /// and in that case this method would work for objects througout the full inheritance tree.
        /// </summary>
        /// <param name="obj">Object whos event you would like cleared.</param>
        /// <param name="eventName">Event you would like cleared.</param>
        public static void ClearEventInvocations(this object obj, string eventName)
        {
            // Nulling the backing delegate field drops every handler at once. If no matching field
            // is found, the call does nothing.
            FieldInfo fi = obj.GetType().GetEventField(eventName);
            if (fi == null) return;
            fi.SetValue(obj, null);
        }

        private static FieldInfo GetEventField(this Type type, string eventName)
        {
            FieldInfo field = null;
            while (type != null)
            {
                // NonPublic plus Instance and Static finds the compiler-generated backing field of
                // a field-like event, which has the event's own name.
                field = type.GetField(eventName, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Instance);
                // Only accept delegate fields so the wrong member is not cleared
                if (field != null && (field.FieldType == typeof(MulticastDelegate) ||
                    field.FieldType.IsSubclassOf(typeof(MulticastDelegate))))
                    break;
                // Fallback for fields named EVENT_ plus the upper-cased event name, e.g. "Click"
                // gives "EVENT_CLICK". This match skips the delegate-type check.
                field = type.GetField("EVENT_" + eventName.ToUpper(), BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                    break;
                // GetField does not return private fields declared on base types, so each base
                // type is searched in turn.
                type = type.BaseType;
            }
            return field;
        }

        /// <summary>
        /// Gets a property's attribute's value.  Useful for custom attributes with ctor(value) format.
        /// It returns a list of the ctor values
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        public static object GetPropertyAttributes(this PropertyInfo prop, string attributeName)
        {
            // Reads attribute metadata without constructing the attributes and returns the first
            // match. With one argument it returns the raw value, e.g. [CustomName("Speed")] gives
            // "Speed". With more it returns the argument list, and attributes with no arguments
            // never match, so they give null.
            var attributeList = prop.GetCustomAttributesData();
            foreach (var attrib in attributeList)
            {
                // This is the simple class name without a namespace, so a same-named attribute
                // from another namespace also matches.
                var attribname = attrib.Constructor.DeclaringType.Name;

                if (attrib.ConstructorArguments.Count == 1)
                {

                    if (attribname == attributeName || attribname == attributeName + "Attribute")
                    {
                        return attrib.ConstructorArguments[0].Value;
                    }
                }

                if (attrib.ConstructorArguments.Count > 1)
                {
                    if (attribname == attributeName || attribname == attributeName + "Attribute")
                    {
                        return attrib.ConstructorArguments;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a type attribute value
        /// </summary>
        /// <param name="type"></param>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        public static object GetTypeAttributes(this Type type, string attributeName)
        {
            // Only single-argument attributes are matched here. Multi-argument ones such as
            // CustomCatagory give null.
            var attributeList = type.GetCustomAttributesData();
            foreach (var attrib in attributeList)
            {
                var attribname = attrib.Constructor.DeclaringType.Name;

                if (attrib.ConstructorArguments.Count == 1)
                {
                    if (attribname == attributeName || attribname == attributeName + "Attribute")
                    {
                        return attrib.ConstructorArguments[0].Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets channel customization information attributes
        /// </summary>
        /// <param name="deviceType"></param>
        /// <returns></returns>
        public static List<DefineDeviceChannel> GetChannelCustomizationInfo(this Type deviceType)
        {
            // Inherited definitions are included, and a type without any gives an empty list.
            return deviceType.GetCustomAttributes(typeof(DefineDeviceChannel)).Cast<DefineDeviceChannel>().ToList() ?? new List<DefineDeviceChannel>();
        }

        public static ConnectionTypes GetConnectionTypes(this Type deviceType)
        {
            // Null when the type has no ConnectionTypes attribute.
            return deviceType.GetCustomAttributes(typeof(ConnectionTypes)).Cast<ConnectionTypes>().FirstOrDefault();
        }

        public static ConnectionTypes GetConnectionTypes(this IMappingConnector connector)
        {
            return connector.GetType().GetCustomAttributes(typeof(ConnectionTypes)).Cast<ConnectionTypes>().FirstOrDefault();
        }

        /// <summary>
        /// Extension method to get CustomName of type
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>CustomName attribute</returns>
        public static string getCustomNameAttribute(this Type type)
        {
            // Inherited attributes count. Null when none is present.
            var customNameAttribute = type.GetCustomAttributes(typeof(CustomName), true).FirstOrDefault() as CustomName;
            return (customNameAttribute != null) ? customNameAttribute.customName : null;
        }

        /// <summary>
        /// Extension method to get CustomIcon
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>CustomIcon attribute</returns>
        public static InputMapperIcon.IMIcons getCustomIconAttribute(this Type type)
        {
            var customIconAttribute = type.GetCustomAttributes(typeof(CustomIcon), true).FirstOrDefault() as CustomIcon;
            // BLANK when neither the type nor a base type carries CustomIcon.
            return (customIconAttribute != null) ? customIconAttribute.customIcon : InputMapperIcon.IMIcons.BLANK;
        }

        public static string makeFilenameSafe(this string filename)
        {
            // Each character that is invalid in a file name becomes "-", e.g. "a/b:c" becomes
            // "a-b-c". The regex is rebuilt on every call.
            string invalid = new string(System.IO.Path.GetInvalidFileNameChars());
            Regex r = new Regex(string.Format("[{0}]", Regex.Escape(invalid)));
            return r.Replace(filename, @"-");
        }
    }
}
