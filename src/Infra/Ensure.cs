/*
 * Argument guards that throw on failure. NotNull throws ArgumentNullException. NotNullOrWhitespace
 * checks null first, so null gives ArgumentNullException and blank text gives ArgumentException.
 * That throws ArgumentException with the given message when the condition is false.
 */
using System;

namespace Peldera.Infra
{
    public static class Ensure
    {
        public static void NotNull(string name, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        public static void NotNullOrWhitespace(string name, string value)
        {
            NotNull(name, value);
            if (value.IsNullOrWhitespace())
            {
                throw new ArgumentException("Value must not be empty or whitespace.", name);
            }
        }

        public static void That(string message, bool condition)
        {
            if (!condition)
            {
                throw new ArgumentException(message);
            }
        }
    }
}
