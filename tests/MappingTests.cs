/*
 * Tests the mapping helpers: attribute metadata read from connector types and properties,
 * EvaluateValue passing one value down a connector chain, copies of connectors and of
 * MappingOverride, a synced collection of overrides, and JSON round trips that keep the connector
 * types.
 */
using System.Collections.ObjectModel;
using IMPluginInterface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static InputMapperIcons.InputMapperIcon;

/// <summary>
/// ConnectionTypes gives input type then return type: double in, bool out, as the asserts on
/// inputType and returnType show.
/// </summary>
[CustomName("Speed Up"), CustomIcon(IMIcons.xbox), ConnectionTypes(typeof(double), typeof(bool))]
public class MetaConnector : IMappingConnector
{
    [CustomName("Speed")]
    [CustomCatagory("Motion")]
    [CustomUISettings("{'min': 1}")]
    public double speed { get; set; }
    public dynamic ConvertValue(dynamic inputValue) { return inputValue; }
}

public class MappingTests
{
    [Fact]
    public void AttributeMetadataIsReadFromTypesAndProperties()
    {
        var type = typeof(MetaConnector);
        var speed = type.GetProperty("speed");
        Assert.Equal("Speed", speed.GetPropertyAttributes("CustomName"));
        // GetPropertyAttributes gives the single argument's value for CustomName but the whole
        // argument list for CustomCatagory, which holds two arguments here although only one is
        // written.
        Assert.Equal(2, ((ReadOnlyCollection<System.Reflection.CustomAttributeTypedArgument>)speed.GetPropertyAttributes("CustomCatagory")).Count);
        // An attribute the member lacks gives null.
        Assert.Null(speed.GetPropertyAttributes("CustomIcon"));
        Assert.Equal("Speed Up", type.GetTypeAttributes("CustomName"));
        Assert.Equal("Speed Up", type.getCustomNameAttribute());
        Assert.Null(typeof(object).getCustomNameAttribute());
        Assert.Equal(IMIcons.xbox, type.getCustomIconAttribute());
        // Without CustomIcon a type gets BLANK.
        Assert.Equal(IMIcons.BLANK, typeof(object).getCustomIconAttribute());
        Assert.Equal(2, typeof(TestDevice).GetChannelCustomizationInfo().Count);
        Assert.Equal(typeof(bool), type.GetConnectionTypes().returnType);
        Assert.Equal(typeof(double), new MetaConnector().GetConnectionTypes().inputType);
        // A type without ConnectionTypes gives null.
        Assert.Null(typeof(object).GetConnectionTypes());

        var ui = (CustomUISettings)System.Attribute.GetCustomAttribute(speed, typeof(CustomUISettings));
        Assert.Equal(1, (int)((JObject)ui.customUISettingsObj)["min"]);

        var wrapper = new MappingConnectorWrapper(type);
        Assert.Equal("Speed Up", wrapper.name);
        Assert.Equal(IMIcons.xbox, wrapper.icon);
        // With no CustomName, the wrapper's name falls back to the type's ToString, its full name.
        Assert.Equal(typeof(AddConnector).ToString(), new MappingConnectorWrapper(typeof(AddConnector)).name);
    }

    [Fact]
    public void EvaluateValuePassesAValueThroughTheConnectors()
    {
        // Trace: AddConnector turns 0.5 into 1.5, the null entry is passed over, and
        // StateConnector stores 1.5 under seen and multiplies it by k = 3, giving 4.5.
        var chain = new IMappingConnector[] { new AddConnector { config = 1.0 }, null, new StateConnector() };
        var input = new ChannelStates();
        input["k"] = 3.0;
        var result = new ChannelStates();
        Assert.Equal(4.5, (double)chain.EvaluateValue(0.5, input, result));
        Assert.Equal(1.5, (double)result["seen"]);
        Assert.Equal(2.5, (double)new IMappingConnector[] { new AddConnector { config = 2.0 } }.EvaluateValue(0.5));
        // An empty chain returns the input unchanged.
        Assert.Equal(0.5, (double)new IMappingConnector[0].EvaluateValue(0.5));
    }

    [Fact]
    public void CreateNewInstanceCopiesAConnectorsConfig()
    {
        var source = new AddConnector { config = 3.0 };
        // The copy is a new object that carries the same config.
        var copy = source.CreateNewInstance();
        Assert.NotSame(source, copy);
        Assert.Equal(3.0, ((AddConnector)copy).config);
    }

    [Fact]
    public void MappingOverrideCopiesFollowTheirSource()
    {
        var source = new MappingOverride { MappingSource = "LeftStickX", MappingDestination = "X" };
        source.Connectors.Add(new AddConnector { config = 1.0 });
        var copy = source.CreateNewInstance();
        // A copy keeps its source's id but gets its own connector objects.
        Assert.Equal(source.id, copy.id);
        Assert.Equal("X", copy.MappingDestination);
        Assert.NotSame(source.Connectors[0], copy.Connectors[0]);

        source.MappingSource = "LeftStickY";
        source.Connectors.Add(new AddConnector { config = 2.0 });
        // Later changes to the source still reach the copy: the new MappingSource and the added
        // connector with config 2.
        Assert.Equal("LeftStickY", copy.MappingSource);
        Assert.Equal(2.0, ((AddConnector)copy.Connectors[1]).config);

        // Replacing the whole Connectors collection is followed too: the copy empties, then picks
        // up the next add.
        source.Connectors = new AsyncObservableCollection<IMappingConnector>();
        Assert.Empty(copy.Connectors);
        source.Connectors.Add(new AddConnector { config = 4.0 });
        Assert.Single(copy.Connectors);

        var collection = new AsyncObservableCollection<MappingOverride> { source };
        // The synced collection mirrors collection: an added override appears as a new entry, and
        // each entry follows its source.
        var synced = collection.CreateSyncedCollection();
        var discarded = synced[0];
        Assert.Equal("LeftStickY", discarded.MappingSource);
        collection.Add(new MappingOverride { MappingSource = "B" });
        Assert.Equal("B", synced[1].MappingSource);
        source.MappingSource = "C";
        source.Connectors.Add(new AddConnector { config = 5.0 });
        Assert.Equal("C", synced[0].MappingSource);
        Assert.Equal(2, synced[0].Connectors.Count);
        // By the time the source changed, synced[0] was a different object from discarded, which
        // kept its old values and its single connector.
        Assert.Equal("LeftStickY", discarded.MappingSource);
        Assert.Single(discarded.Connectors);
    }

    [Fact]
    public void MappingOverrideKeepsItsConnectorTypesThroughJson()
    {
        var source = new MappingOverride { MappingSource = "A" };
        source.Connectors.Add(new AddConnector { config = 1.5 });
        source.Connectors.Add(new MetaConnector());
        // The JSON keeps each connector's concrete type and brings AddConnector's config back as a
        // double.
        var read = JsonConvert.DeserializeObject<MappingOverride>(JsonConvert.SerializeObject(source));
        Assert.Equal("A", read.MappingSource);
        Assert.Equal(1.5, ((AddConnector)read.Connectors[0]).config);
        Assert.IsType<MetaConnector>(read.Connectors[1]);
    }
}
