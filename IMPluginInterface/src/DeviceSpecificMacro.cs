/*
 * Extends Macro with a device id that is written into any trigger implementing IIMDeviceReference,
 * both when a trigger is hooked and when linkDeviceToMacroChildren is called. createNewInstance
 * builds a copy whose triggers and commands are fresh clones of this macro's. It keeps them in
 * step by rebuilding the copy's lists whenever this macro's lists change, then activates the copy
 * so its triggers drive execution.
 */
using System;

namespace IMPluginInterface
{
    public class DeviceSpecificMacro: Macro
    {
        [SettingUIIgnore(true)]
        public string deviceID { get; internal set; }

        /// <summary>
        /// Runs the base hook first so the trigger's isTriggered changes feed the macro's test,
        /// then stamps this macro's deviceID onto the trigger, copying a null deviceID as it is.
        /// </summary>
        internal override void hookTrigger(IIMTrigger imTrigger)
        {
            Console.WriteLine("Dev Spec HookTriigger");
            base.hookTrigger(imTrigger);
            if (imTrigger is IIMDeviceReference) { ((IIMDeviceReference)imTrigger).deviceID = this.deviceID; }
        }

        /// <summary>
        /// Sets the id and writes it into every trigger already in the list that implements
        /// IIMDeviceReference; triggers hooked later get it from hookTrigger.
        /// </summary>
        public void linkDeviceToMacroChildren(string deviceID)
        {
            Console.WriteLine("LINK CALLED FOR " + deviceID);
            this.deviceID = deviceID;
            foreach (IIMTrigger trigger in this.triggers)
            {
                if (trigger is IIMDeviceReference)  { ((IIMDeviceReference)trigger).deviceID = deviceID; }
            }


        }

        public virtual DeviceSpecificMacro createNewInstance()
        {
            Console.WriteLine("CREATE NEW INSTANCE CALLED DEVICE SPECIFIC" + deviceID);
            // The copy's deviceID starts unset; calling linkDeviceToMacroChildren on it is what
            // gives its triggers a device.
            var newInstance = new DeviceSpecificMacro();
            newInstance.id = id;
            // basicInfo is shared by reference, so edits to name, icon and execution type show on
            // both macros.
            newInstance.basicInfo = basicInfo;

            foreach (IIMTrigger trigger in this.triggers)
            {
                newInstance.triggers.Add(trigger.CreateNewInstance());
            }

            foreach (IIMCommand command in this.commands)
            {
                newInstance.commands.Add(command.CreateNewInstance());
            }


            // Handles notifications that a whole list was replaced: the copy's list is rebuilt
            // from clones, and the new list also gets a rebuild handler.
            this.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "basicInfo")
                {
                    newInstance.basicInfo = basicInfo;
                }

                if (e.PropertyName == "triggers")
                {
                    Console.WriteLine("REPLECATE TRIGGERS " + deviceID);
                    newInstance.triggers.Clear();
                    foreach (IIMTrigger trigger in triggers)
                    {
                        newInstance.triggers.Add(trigger.CreateNewInstance());
                    }

                    triggers.CollectionChanged += (cs, ce) =>
                    {
                        Console.WriteLine("SUB REPLECATE TRIGGERS " + deviceID);
                        newInstance.triggers.Clear();
                        foreach (IIMTrigger trigger in triggers)
                        {
                            newInstance.triggers.Add(trigger.CreateNewInstance());
                        }
                    };
                }

                if (e.PropertyName == "commands")
                {
                    Console.WriteLine("REPLECATE COMMANDS " + deviceID);
                    newInstance.commands.Clear();
                    foreach (IIMCommand command in this.commands)
                    {
                        newInstance.commands.Add(command.CreateNewInstance());
                    }

                    this.commands.CollectionChanged += (cs, ce) =>
                    {
                        Console.WriteLine("SUB REPLECATE COMMANDS " + deviceID);
                        newInstance.commands.Clear();
                        foreach (IIMCommand command in this.commands)
                        {
                            newInstance.commands.Add(command.CreateNewInstance());
                        }
                    };
                }
            };

            // Any change to this macro's triggers, whatever the action, clears the copy's triggers
            // and re-clones the full list, so copied items are never kept across edits.
            this.triggers.CollectionChanged += (s, e) =>
            {
                Console.WriteLine("INIT REPLECATE TRIGGERS " + deviceID);
                newInstance.triggers.Clear();
                foreach (IIMTrigger trigger in this.triggers)
                {
                    newInstance.triggers.Add(trigger.CreateNewInstance());
                }
            };

            this.commands.CollectionChanged += (s, e) =>
            {
                Console.WriteLine("INIT REPLECATE COMMANDS " + deviceID);
                newInstance.commands.Clear();
                foreach (IIMCommand command in this.commands)
                {
                    newInstance.commands.Add(command.CreateNewInstance());
                }
            };

            // Activating after the lists are filled lets its loop hook every cloned trigger;
            // triggers re-cloned later are hooked through its CollectionChanged handler.
            newInstance.ActivateMacro();

            return newInstance;
        }
    }


}
