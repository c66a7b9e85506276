/*
 * Wraps connector types with a display name and icon, gathers such wrappers into named groups,
 * passes a value through an ordered chain of connectors, clones a connector with its config, and
 * writes WPF brushes to JSON through serializable brush classes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using InputMapperIcons;

namespace IMPluginInterface
{
    public class MappingConnectorWrapper
    {
        public string name { get; set; }
        public InputMapperIcon.IMIcons icon { get; set; }
        public Type wrapperType { get; set; }

        public MappingConnectorWrapper(Type connectorType) { 
            // Falls back to the type's full name when no custom name is set or it is blank.
            name = string.IsNullOrWhiteSpace(connectorType.getCustomNameAttribute()) ? connectorType.ToString() : connectorType.getCustomNameAttribute();
            icon = connectorType.getCustomIconAttribute();
            wrapperType = connectorType;
        }
        
    }


    public class MappingConnectorWrapperGroup: IEquatable<MappingConnectorWrapperGroup>
    {
        public string name { get; set; }
        public InputMapperIcon.IMIcons icon { get; set; }
        public AsyncObservableCollection<MappingConnectorWrapper> connectors { get; set; }

        public MappingConnectorWrapperGroup(string name, InputMapperIcon.IMIcons icon = InputMapperIcon.IMIcons.EMPTY)
        {
            connectors = new AsyncObservableCollection<MappingConnectorWrapper>();
            this.name = name;
            this.icon = icon;
        }

        /// <summary>
        /// Groups match on name and icon only; connector lists are not compared.
        /// </summary>
        public bool Equals(MappingConnectorWrapperGroup other)
        {
            return this.name == other.name && this.icon == other.icon;
        }
    }



    public static class MappingConnectorExtensionMethods
    {
        /// <summary>
        /// Each connector gets the previous one's output: with [A, B] the result is
        /// B.ConvertValue(A.ConvertValue(x)). Null entries are skipped, and an empty or null list
        /// returns the input unchanged.
        /// </summary>
        public static dynamic EvaluateValue(this IEnumerable<IMappingConnector> connectors, dynamic inputValue)
        {

            if (connectors == null || connectors.Count() == 0) { return inputValue; }
            dynamic evaluatedValue = inputValue;

            foreach (IMappingConnector conn in connectors)
            {
                if (conn != null) { evaluatedValue = conn.ConvertValue(evaluatedValue); }
            }

            return evaluatedValue;
        }

        public static dynamic EvaluateValue(this IEnumerable<IMappingConnector> connectors, dynamic inputValue, ChannelStates inputStates, ChannelStates resultStates)
        {

            if (connectors == null || connectors.Count() == 0) { return inputValue; }
            dynamic evaluatedValue = inputValue;

            foreach (IMappingConnector conn in connectors)
            {
                // States are set on each aware connector just before it converts, so every
                // connector in the chain sees the same input and result states.
                if (conn is IInputStateAwareMappingConnector) { ((IInputStateAwareMappingConnector)conn).inputState = inputStates; }
                if (conn is IResultStateAwareMappingConnector) { ((IResultStateAwareMappingConnector)conn).resultState = resultStates; }
                if (conn != null) { evaluatedValue = conn.ConvertValue(evaluatedValue); }
            }

            return evaluatedValue;
        }

        public static IMappingConnector CreateNewInstance(this IMappingConnector connector)
        {
            // Needs a parameterless constructor on the runtime type, since
            // Activator.CreateInstance is called without arguments; the config value is assigned
            // across, not rebuilt here.
            var newConnector = (IMappingConnector)Activator.CreateInstance(connector.GetType());
            if (connector is IIMConfigurable) { ((IIMConfigurable)newConnector).config = ((IIMConfigurable)connector).config; } 
            return newConnector;
        }

    }

    public class BrushJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            object serializeableObject = null;

            // Only SolidColorBrush and ImageBrush are mapped to serializable forms before
            // JObject.FromObject writes them.
            if (value is System.Windows.Media.SolidColorBrush) { serializeableObject = new SerializableColorBrush(value as System.Windows.Media.SolidColorBrush); }
            else if (value is System.Windows.Media.ImageBrush) { serializeableObject = new SerializableImageBrush(value as System.Windows.Media.ImageBrush); }

            JObject jo = JObject.FromObject(serializeableObject);
            jo.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)

        {
            var jObject = JObject.Load(reader);
            var result = JsonConvert.DeserializeObject(jObject.ToString());

            // Returns a Brush only when the parsed object is one of the two serializable brush
            // classes; anything else yields null.
            if (result is SerializableColorBrush) { return (result as SerializableColorBrush).ToBrush(); }
            else if (result is SerializableImageBrush) { return (result as SerializableImageBrush).ToBrush(); }
            else { return null; }
        }

        public override bool CanConvert(Type objectType)
        {
            // Claims Brush and every subclass, so the serializer routes all brush properties here.
            return typeof(System.Windows.Media.Brush).IsAssignableFrom(objectType);
        }
    }
}
