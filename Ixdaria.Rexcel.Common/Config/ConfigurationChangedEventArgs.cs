/*
 * Event data for Configuration.ConfigurationChanged: the setting's name and the raw value that was
 * passed to the setter, which may be null.
 */
using System;

namespace Ixdaria.Rexcel.Common.Config
{
    public class ConfigurationChangedEventArgs : EventArgs
    {
        public ConfigurationName Name { get; }
        public object Value { get; }

        public ConfigurationChangedEventArgs(ConfigurationName name, object value)
        {
            Name = name;
            Value = value;
        }
    }
}
