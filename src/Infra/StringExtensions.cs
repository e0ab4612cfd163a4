/*
 * Wraps string.IsNullOrEmpty and string.IsNullOrWhiteSpace as extension methods, which also work
 * on a null receiver.
 */
namespace Peldera.Infra
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrWhitespace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
