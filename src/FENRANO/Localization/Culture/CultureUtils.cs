using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FENRANO.Localization.Culture
{
    /// <summary>
    /// Picks a supported culture for a culture code: the same code, else the same language, else
    /// the fallback.
    /// </summary>
    public class DefaultCountryCodeResolver
    {
        private readonly CultureDefinition fallback;
        private readonly List<CultureDefinition> supported = new List<CultureDefinition>();

        public DefaultCountryCodeResolver(LanguageCode fallback)
        {
            string[] parts = fallback.ToString().Split('_');
            this.fallback = new CultureDefinition(parts[0].ToLowerInvariant() + "-" + parts[1]);
        }

        public void AddSupportedCulture(CultureDefinition culture)
        {
            supported.Add(culture);
        }

        public CultureDefinition Resolve(string code)
        {
            CultureDefinition wanted = new CultureDefinition(code);
            return supported.FirstOrDefault(c => c.Equals(wanted))
                ?? supported.FirstOrDefault(c => c.Language == wanted.Language)
                ?? fallback;
        }
    }

    public static class CultureUtils
    {
        public static CultureDefinition GetDeviceCulture(DefaultCountryCodeResolver resolver)
        {
            return resolver.Resolve(CultureInfo.CurrentUICulture.Name);
        }
    }
}
