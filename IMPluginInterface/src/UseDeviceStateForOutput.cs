using System;
using System.Linq;

namespace IMPluginInterface
{
    //This attribute can be added to an IOutputMapping class to hint which device state parser should be used when updating the output from the input
    public class UseDeviceStateForOutput : System.Attribute
    {
        private Type deviceStateType;

        public UseDeviceStateForOutput(Type deviceStateType)
        {
            if (typeof(IDeviceState).IsAssignableFrom(deviceStateType))
            {
                this.deviceStateType = deviceStateType;
            }
            else {
                throw new InvalidCastException("Cannot use the specified device state type as it does not inherit IDeviceState");
            }
        }
    }
}
