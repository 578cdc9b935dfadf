using System.Collections.ObjectModel;
using System.Globalization;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>Gives another set of citations to look a link up in (e.g. the other window's).</summary>
    public delegate Collection<ICitation> CitationSetProvider();

    /// <summary>Gives another set of entities to look a link up in.</summary>
    public delegate Collection<Entity> EntitySetProvider();

    public static class StringExtensions
    {
        /// <summary>The number in <paramref name="value"/>, or <paramref name="defaultValue"/> when it holds none.</summary>
        public static int ToInt(this string value, int defaultValue = 0)
        {
            int result;
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }
    }
}
