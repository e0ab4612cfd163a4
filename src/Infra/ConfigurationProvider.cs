using System;
using Castle.Components.DictionaryAdapter;

namespace Peldera.Infra
{
    public class ConfigurationProvider
    {
        /// <summary>
        /// Each property of the interface T reads the environment variable of the same name,
        /// converted to the property's type. An unset variable gives the type's default.
        /// </summary>
        public T LoadFromEnvironmentVariables<T>() where T : class
        {
            return new DictionaryAdapterFactory().GetAdapter<T>(Environment.GetEnvironmentVariables());
        }
    }
}
