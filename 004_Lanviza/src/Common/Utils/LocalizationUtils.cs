/*
 * Turns a string shown in the current UI culture back into its en-US text: it finds the first
 * resource whose localized value equals the string and reads that key in en-US. English cultures
 * and strings with no matching resource come back unchanged.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Resources;

namespace Lanviza.Common.Utils
{
    public class LocalizationUtils
    {
        public static string GetEnglishResource(ResourceManager manager, string resource)
        {
            var culture = CultureInfo.CurrentUICulture;
            if (culture.Name.StartsWith("en")) 
                return resource;

            var key = manager.GetResourceSet(culture, true, true).OfType<DictionaryEntry>()
                .FirstOrDefault(e => e.Value?.ToString() == resource);
            if (key.Key != null)
                resource = manager.GetString(key.Key.ToString(), new CultureInfo("en-US"));
            return resource;
        }
    }
}
