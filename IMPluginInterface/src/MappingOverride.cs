/*
 * A mapping sends one source channel through an ordered connector list to a destination channel,
 * with change notifications on each of the three. CreateNewInstance makes a copy with the same id,
 * the same channels and cloned connectors that follows later edits to its source, and stores an
 * unhook action to detach it. CreateSyncedCollection builds a list of such copies and rebuilds it
 * whenever the source list changes, unhooking the old copies first so they stop following.
 */
using System;
using System.ComponentModel;

namespace IMPluginInterface
{
    public class MappingOverride : INotifyPropertyChanged
    {
        [SettingUIIgnore(true)]
        public Guid id { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Starts as an empty string, while the destination starts null.
        /// </summary>
        private string _MappingSource = "";
        [CustomTooltipHelpText("This is the mapping source.")]
        [CustomName("Source Channel")]
        [CustomUISettings("{\"Control\":\"ChannelSelector\"}")]
        public string MappingSource {
            get => _MappingSource;
            set {
                if (value != _MappingSource) {
                    _MappingSource = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MappingSource"));
                }
            }
        }


        private AsyncObservableCollection<IMappingConnector> _Connectors = new AsyncObservableCollection<IMappingConnector>();
        [CustomTooltipHelpText("")]
        [CustomName("Mapping Connectors")]
        
        [Newtonsoft.Json.JsonProperty(ItemTypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto)]
        public AsyncObservableCollection<IMappingConnector> Connectors {
            get => _Connectors;
            set {
                // Compares references, so assigning a different collection always notifies, even
                // when the contents are equal.
                if (value != _Connectors) {
                    _Connectors = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Connectors"));
                }
            }
        }

        private string _MappingDestination;
        [CustomTooltipHelpText("This is the channel that the source(s) are mapped to.")]
        [CustomName("Destination Channel")]
        [CustomUISettings("{\"Control\":\"ChannelSelector\"}")]
        public string MappingDestination {
            get => _MappingDestination;
            set {
                if (value != _MappingDestination) {
                    _MappingDestination = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MappingDestination"));
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set on a copy by CreateNewInstance: takes the copy's handlers off its source mapping
        /// </summary>
        internal Action unhookSource;
    }


    public static class MappingOverrideExtensionMethods
    {

        public static MappingOverride CreateNewInstance(this MappingOverride mapping)
        {
            var newInstance = new MappingOverride();
            newInstance.MappingSource = mapping.MappingSource;
            newInstance.MappingDestination = mapping.MappingDestination;
            // The copy keeps the source's id, so a copy and its source share the same id.
            newInstance.id = mapping.id;

            foreach(var connector in mapping.Connectors)
            {
                newInstance.Connectors.Add(connector.CreateNewInstance());
            }

            // On a "Connectors" notification the source holds a new list: the copy is rebuilt from
            // it, and that new list gets its own rebuild handler.
            PropertyChangedEventHandler sourceChanged = (s, e) =>
            {
                if(e.PropertyName == "MappingSource")
                {
                    newInstance.MappingSource = mapping.MappingSource;
                }

                if(e.PropertyName == "MappingDestination")
                {
                    newInstance.MappingDestination = mapping.MappingDestination;
                }


                if(e.PropertyName == "Connectors")
                {
                    newInstance.Connectors.Clear();

                    foreach (var connector in mapping.Connectors)
                    {
                        newInstance.Connectors.Add(connector.CreateNewInstance());
                    }

                    mapping.Connectors.CollectionChanged += (cs, ce) =>
                    {
                        newInstance.Connectors.Clear();

                        foreach (var connector in mapping.Connectors)
                        {
                            newInstance.Connectors.Add(connector.CreateNewInstance());
                        }
                    };
                }

                
            };
            mapping.PropertyChanged += sourceChanged;

            // The list is captured here because mapping.Connectors may later be replaced, and the
            // unhook must remove the handler from the list it was added to.
            var sourceConnectors = mapping.Connectors;
            // Reads mapping.Connectors when the event fires, so it clones whatever list the source
            // holds at that moment; each change rebuilds the copy's connectors in full.
            System.Collections.Specialized.NotifyCollectionChangedEventHandler connectorsChanged = (s, e) =>
            {
                newInstance.Connectors.Clear();

                foreach (var connector in mapping.Connectors)
                {
                    newInstance.Connectors.Add(connector.CreateNewInstance());
                }
            };
            sourceConnectors.CollectionChanged += connectorsChanged;

            // Removes these two handlers: the one on the mapping and the one on the captured list.
            newInstance.unhookSource = () =>
            {
                mapping.PropertyChanged -= sourceChanged;
                sourceConnectors.CollectionChanged -= connectorsChanged;
            };

            return newInstance;
        }

        /// <summary>
        /// The returned list holds copies, not the source mappings, and keeps following every later
        /// change to sourceMappingCollection.
        /// </summary>
        public static AsyncObservableCollection<MappingOverride> CreateSyncedCollection(this AsyncObservableCollection<MappingOverride> sourceMappingCollection)
        {
            var newCollection = new AsyncObservableCollection<MappingOverride>();

            foreach (var mapping in sourceMappingCollection)
            {
                newCollection.Add(mapping.CreateNewInstance());
            }

            sourceMappingCollection.CollectionChanged += (s, e) => 
            {
                // Old copies are unhooked before being dropped so they stop following their
                // sources.
                foreach (var oldMapping in newCollection)
                {
                    oldMapping.unhookSource();
                }
                // Any action rebuilds all copies: adding one mapping to a list of three unhooks
                // three copies and creates four new ones.
                newCollection.Clear();
                foreach (var mapping in sourceMappingCollection)
                {
                    newCollection.Add(mapping.CreateNewInstance());
                }
            };

            return newCollection;
        }

    }
}
