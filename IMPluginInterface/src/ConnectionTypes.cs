/*
 * A class attribute that records an input Type and a return Type on a class; at most one may be
 * applied.
 */
using System;

namespace IMPluginInterface
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ConnectionTypes : Attribute
    {
        public Type inputType { get; set; }
        public Type returnType { get; set; }

        public ConnectionTypes(Type inputType, Type returnType)
        {
            this.inputType = inputType;
            this.returnType = returnType;
        }
    }

}
