/*
 * Turns an arbitrary "additional info" object into a dictionary that Serilog can destructure
 * safely. Its keys are limited to named entries whose values are primitives or one of a few simple
 * types, and it keeps at most 20 entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldera.Infra;

namespace Peldera.Logging.Logger
{
    internal static class AdditionalInfoExtensions
    {
        /// <summary>
        /// Besides these four types, only primitive types pass IsAllowedType. Decimal, enums,
        /// collections and nested objects are not primitive, so those values are dropped.
        /// </summary>
        private static readonly Type[] AllowedTypes = new[]
        {
            typeof(string),
            typeof(TimeSpan),
            typeof(DateTime),
            typeof(Guid)
        };

        private const int MaxProperties = 20;
        
        internal static object NormalizeAdditionalInfo(this object additionalInfo)
        {
            // Values that have no named members return an empty object instead of a dictionary.
            if (additionalInfo == null || additionalInfo is string || additionalInfo.GetType().IsPrimitive)
            {
                return new object();
            }

            try
            {
                // A dictionary-like sequence of string/object pairs is used as it is. Any other
                // object is read through reflection over its public properties. For example, new {
                // Id = 5, Name = "x", Tags = new[] { 1 } } yields { Id: 5, Name: "x" }, because
                // the array value is filtered out.
                return (additionalInfo as IEnumerable<KeyValuePair<string, object>>
                        ?? additionalInfo.GetType().GetProperties().Select(ae => new KeyValuePair<string, object>(ae.Name, ae.GetValue(additionalInfo))))
                        .Where(ae => !ae.Key.IsNullOrEmpty())
                        .Where(ae => ae.Value != null 
                                     && IsAllowedType(ae.Value.GetType()))
                        .Take(MaxProperties)
                        .ToDictionary(ae => ae.Key, ae => ae.Value);
            }
            catch (Exception e)
            {
                // Any failure, such as a throwing property getter or a duplicate key, is logged in
                // place of the data as a single AdditionalInfoError entry that holds the exception
                // text.
                return new Dictionary<string, object>
                {
                    {"AdditionalInfoError", e.ToString()}
                };
            }
        }

        private static bool IsAllowedType(Type type)
        {
            if (type.IsPrimitive)
            {
                return true;
            }
            return AllowedTypes.Contains(type);
        }
    }
}
