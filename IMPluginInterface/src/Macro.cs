/*
 * A macro ties a list of triggers to a list of commands. Once activated, it listens to each
 * trigger's isTriggered, sets its own isTriggered true only when all triggers are triggered, and
 * on that rising edge runs the commands in order on a background task. BasicInfo holds the name,
 * icon and execution type with change notifications. createNewInstance makes a linked copy with
 * the same id and basicInfo, cloned triggers and commands, and handlers that rebuild the copy's
 * lists whenever this macro's lists change. Dispose calls ClearEventInvocations on the trigger
 * list and on each trigger, and sets a flag that stops further trigger tests.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using InputMapperIcons;

namespace IMPluginInterface
{
    public class Macro : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Settings shown as one group; each setter raises PropertyChanged only when the value
        /// differs.
        /// </summary>
        public class BasicInfo : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            private InputMapperIcon.IMIcons _icon = InputMapperIcon.IMIcons.EMPTY;
            [CustomName("Icon")]
            [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
            [CustomUISettings("{\"Control\":\"IconSelector\"}")]
            public InputMapperIcon.IMIcons icon
            {
                get => _icon;
                set
                {
                    if (value != _icon)
                    {
                        _icon = value;
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("icon"));
                    }
                }
            }

            private string _name = "New Macro";
            [CustomName("Name")]
            public string name
            {
                get => _name;
                set
                {
                    if (value != _name)
                    {
                        _name = value;
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("name"));
                    }
                }
            }

            private ExecutionType _executionType;
            [CustomName("Execution Type")]
            [CustomUISettings("{\"Control\":\"EnumCombo\"}")]
            public ExecutionType executionType
            {
                get => _executionType;
                set
                {
                    if (value != _executionType)
                    {
                        _executionType = value;
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("executionType"));
                    }
                }
            }
        }
        public enum ExecutionType { Once, Repeat }

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("Macro");

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised only by RePublishMacro; the macro itself never subscribes to it.
        /// </summary>
        public event EventHandler OnRePublishMacro;

        /// <summary>
        /// Not serialized, so a macro read from JSON gets a fresh Guid from this initializer unless
        /// a caller sets it; copies from createNewInstance reuse the source's id.
        /// </summary>
        [JsonIgnore]
        [SettingUIIgnore(true)]
        public Guid id { get; set; } = Guid.NewGuid();

        [CustomName("Macro Settings")]
        public BasicInfo basicInfo { get; set; } = new BasicInfo();

        /// <summary>
        /// TypeNameHandling.Auto writes each item's concrete type name when it differs from the
        /// interface, so triggers deserialize back to their real classes.
        /// </summary>
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        [CustomName("Triggers")]
        public AsyncObservableCollection<IIMTrigger> triggers { get; set; } = new AsyncObservableCollection<IIMTrigger>();

        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        [CustomName("Actions")]
        public AsyncObservableCollection<IIMCommand> commands { get; set; } = new AsyncObservableCollection<IIMCommand>();

        private bool _isTriggered = false;
        /// <summary>
        /// Set by testTriggers. ActivateMacro's handler starts the commands when this changes to
        /// true, and the equality check means setting true while already true starts nothing.
        /// </summary>
        [JsonIgnore]
        [SettingUIIgnore(true)]
        public bool isTriggered
        {
            get => _isTriggered;
            set
            {
                if (value != _isTriggered)
                {
                    _isTriggered = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("isTriggered"));
                }
            }
        }

        /// <summary>
        /// A per-instance value used only in trigger log lines to tell instances apart.
        /// </summary>
        private Guid guid = Guid.NewGuid();

        public Macro()
        {
        }

        public void RePublishMacro()
        {
            OnRePublishMacro?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Call once per instance: each call adds another PropertyChanged handler and another
        /// CollectionChanged handler, so a second call would run the commands twice per trigger and
        /// hook each trigger twice.
        /// </summary>
        public void ActivateMacro()
        {
            Console.WriteLine("ACTIVATING MACRO");
            PropertyChanged += (s, e) => {
                Console.WriteLine("isTriggered is " + isTriggered.ToString());
                if (e.PropertyName == "isTriggered" && isTriggered) {
                    log.DebugFormat("Macro {0} has been triggered and will execute {1} command(s).", this.basicInfo.name, this.commands.Count());
                    // Commands run on a thread-pool task, so the setter, and the trigger event
                    // that led to it, return without waiting for them.
                    Task.Run(() => { executeMacro(); });
                }
            };

            foreach (var trigger in triggers) { hookTrigger(trigger); }
            // Only items reported in an Add action are hooked; other actions are ignored.
            triggers.CollectionChanged += (s, e) => { if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add) { foreach (IIMTrigger trigger in e.NewItems) { hookTrigger(trigger); } } };

        }

        /// <summary>
        /// Virtual so subclasses can do more per trigger; the handler ignores the trigger once
        /// disposedValue is set.
        /// </summary>
        internal virtual void hookTrigger(IIMTrigger imTrigger)
        {
            
            Console.WriteLine("Hooking Trigger");
            Console.WriteLine(imTrigger);
            imTrigger.PropertyChanged += (s, e) => {
                Console.WriteLine($"SUB isTriggered is {imTrigger.isTriggered} Called Because {e.PropertyName} by {s} on {guid}");
                if (e.PropertyName == "isTriggered" && !disposedValue) { testTriggers(); }
            };
        }

        private void testTriggers()
        {
            Console.WriteLine("Testing Triggers");
            // An AND of all triggers, false when there are none. With three triggers, two true
            // gives false and three true gives true, which fires the execution handler if the
            // value was false.
            isTriggered = triggers.Count > 0 && triggers.Where(t => t.isTriggered).Count() == triggers.Count;
        }

        /// <summary>
        /// Runs synchronously on the calling thread in list order. An IIMIndependentCommand gets
        /// Execute(), an IIMMacroCommand gets this macro, a command implementing both runs as
        /// independent, and one implementing neither is skipped.
        /// </summary>
        public void executeMacro()
        {
            foreach (var cmd in commands)
            {
                if (cmd is IIMIndependentCommand) { ((IIMIndependentCommand)cmd).Execute(); }
                else if (cmd is IIMMacroCommand) { ((IIMMacroCommand)cmd).Execute(this); }
            }
        }
        /// <summary>
        /// Starts executeMacro on a new task without waiting, so exceptions surface on the task,
        /// not at the caller.
        /// </summary>
        public void executeMacroAsync()
        {
            var task = new Task(executeMacro);
            task.Start();
        }

        /// <summary>
        /// id and basicInfo are shared with the source; triggers and commands are cloned one by one
        /// through CreateNewInstance.
        /// </summary>
        public virtual Macro createNewInstance()
        {
            Console.WriteLine("CREATE NEW INSTANCE CALLED");
            var newInstance = new Macro();
            newInstance.id = this.id;
            newInstance.basicInfo = this.basicInfo;

            foreach (IIMTrigger trigger in this.triggers) {
                newInstance.triggers.Add(trigger.CreateNewInstance()); 
            }

            foreach (IIMCommand command in this.commands)
            {
                newInstance.commands.Add(command.CreateNewInstance());
            }


            // Reacts to notifications named after whole properties: on "triggers" or "commands"
            // the copy is rebuilt from the current list, and that list also gets a rebuild
            // handler.
            this.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "basicInfo")
                {
                    newInstance.basicInfo = this.basicInfo;
                }

                if (e.PropertyName == "triggers")
                {
                    newInstance.triggers.Clear();
                    foreach (IIMTrigger trigger in this.triggers) {
                        newInstance.triggers.Add(trigger.CreateNewInstance()); 
                    }

                    this.triggers.CollectionChanged += (cs, ce) => 
                    { 
                        newInstance.triggers.Clear();
                        foreach (IIMTrigger trigger in this.triggers)
                        {
                            newInstance.triggers.Add(trigger.CreateNewInstance());
                        }    
                    };
                }

                if (e.PropertyName == "commands")
                {
                    newInstance.commands.Clear();
                    foreach (IIMCommand command in this.commands)
                    {
                        newInstance.commands.Add(command.CreateNewInstance());
                    }

                    this.commands.CollectionChanged += (cs, ce) =>
                    {
                        newInstance.commands.Clear();
                        foreach (IIMCommand command in this.commands)
                        {
                            newInstance.commands.Add(command.CreateNewInstance());
                        }
                    };
                }
            };

            // Any change to the source list clears the copy's list and clones every item again.
            this.triggers.CollectionChanged += (s, e) =>
            {
                newInstance.triggers.Clear();
                foreach (IIMTrigger trigger in this.triggers)
                {
                    newInstance.triggers.Add(trigger.CreateNewInstance());
                }     
            };

            this.commands.CollectionChanged += (s, e) =>
            {
                newInstance.commands.Clear();
                foreach (IIMCommand command in this.commands)
                {
                    newInstance.commands.Add(command.CreateNewInstance());
                }
            };

            // Activated after the lists are filled, so its loop hooks every cloned trigger.
            newInstance.ActivateMacro();
                   
            return newInstance;
        }


        #region IDisposable Support
        private bool disposedValue;

        /// <summary>
        /// Guarded by disposedValue, so repeat calls do nothing. Only a disposing call runs
        /// ClearEventInvocations on the list's CollectionChanged and on each current trigger's
        /// PropertyChanged, while the flag alone stops trigger tests.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    triggers.ClearEventInvocations("CollectionChanged");
                    foreach (var trigger in triggers) { trigger.ClearEventInvocations("PropertyChanged"); }
                }
                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
        #endregion
    }

}
