/*
 * Loads a two-culture table, registers each of its cultures with a resolver that defaults to
 * en-US, sets the UI culture and takes the culture the resolver picks as the current one. The
 * tests check that a regional variant finds its language's column and that an unknown language
 * falls back to English. They also check that a missing key comes back unchanged and is logged as
 * a warning on the console.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using FENRANO.Localization;
using FENRANO.Localization.Culture;
using FENRANO.Localization.Logging;
using Xunit;

[Collection("engine")]
public class LocalizationTests
{
    static CultureDefinition LoadFor(string uiCulture)
    {
        // The header row names the cultures after KEY, and each following row gives one key's text
        // per culture column.
        Localization.Load(Encoding.UTF8.GetBytes("KEY\ten-US\tfr-FR\r\nHELLO\tHello\tBonjour\r\n"), "test");
        DefaultCountryCodeResolver resolver = new DefaultCountryCodeResolver(LanguageCode.EN_US);
        foreach (CultureDefinition culture in Localization.GetAllCultureDefinitions())
        {
            resolver.AddSupportedCulture(culture);
        }
        CultureInfo.CurrentUICulture = new CultureInfo(uiCulture);
        return Localization.Culture = CultureUtils.GetDeviceCulture(resolver);
    }

    [Fact]
    public void UiCulturePicksItsTableColumnOrFallsBackToEnglish()
    {
        // fr-CA has no column of its own but resolves to fr-FR, the same language. de-DE has no
        // match at all and gets the en-US default.
        Assert.Equal("fr-FR", LoadFor("fr-CA").ToString());
        Assert.Equal("Bonjour", Localization.GetString("HELLO"));
        Assert.Equal("en-US", LoadFor("de-DE").ToString());
        Assert.Equal("Hello", Localization.GetString("HELLO"));
        Assert.Equal(new[] { "en-US", "fr-FR" }, Localization.GetAllCultureDefinitions().Select(c => c.ToString()).OrderBy(c => c));
    }

    [Fact]
    public void MissingKeyIsLoggedThroughUnityLoggerAndReturned()
    {
        LoadFor("en-US");
        UnityLogger.Register();
        TextWriter console = Console.Out;
        StringWriter captured = new StringWriter();
        Console.SetOut(captured);
        try
        {
            Assert.Equal("NO_SUCH_KEY", Localization.GetString("NO_SUCH_KEY"));
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("Warning: Localization: no text for NO_SUCH_KEY in en-US", captured.ToString());
    }
}
