using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TermResolver;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace View4.Tests
{
    public class TermResolverTests
    {
        private class CDictionaryLinkResolver : ILinkResolver
        {
            public Dictionary<string, object> values = new Dictionary<string, object>();
            public event EventHandler applyDataEvent;
            public object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue)
            {
                return a_strVarName == "&%LastPropertyValue%" ? a_lastPropertyValue : values[a_strVarName];
            }
        }

        private static CBaseValueResolver createResolver(CDictionaryLinkResolver a_links)
        {
            CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
            CTurboDataTable strings = new CTurboDataTable("_LANGUAGE");
            strings.addColumn("ID");
            strings.addColumn("eng");
            strings.addRow(new string[] { "TEMP", "Temperature: {&T12 * 2#0.0} K" });
            return new CBaseValueResolver(new CBaseLanguageResourceManager(strings), a_links);
        }

        [Fact]
        public void termsInALanguageStringAreResolvedThroughTheLinks()
        {
            CDictionaryLinkResolver links = new CDictionaryLinkResolver();
            links.values["&T12"] = 10.25;
            links.values["&%OnlineMode%"] = true;
            links.values["&5.unit"] = "mA";
            CBaseValueResolver resolver = createResolver(links);

            Assert.Equal("Temperature: 20.5 K", resolver.parseText("$TEMP", true));
            Assert.Equal("high in mA", resolver.parseText("{if(&T12 >= 10 && &%OnlineMode%, 'high', 'low')} in {&5.unit}", true));
            Assert.Equal("True", resolver.parseText("{-(&T12 - 0.25) * 2 + 1 == -19 || !&%OnlineMode%}", true));
            Assert.Equal("7", resolver.parseText("{&%LastPropertyValue% + 2}", true, 5));
            Assert.Equal(new[] { "%OnlineMode%", "5", "T12" }, resolver.getAllLinks("{&T12 > 5 && &%OnlineMode%} {&5.unit}").OrderBy(s => s, StringComparer.Ordinal).ToArray());
        }

        [Fact]
        public void escapedBracesStayTextAndBrokenTermsThrow()
        {
            CBaseValueResolver resolver = createResolver(new CDictionaryLinkResolver());
            Assert.Equal("{literal} 3", resolver.parseText("{{literal} {1 + 2}", true));
            Assert.False(resolver.isVolatile("{{literal}"));
            Assert.Throws<Exception>(() => resolver.parseText("{1 + 2", true));
            Assert.Throws<FormatException>(() => resolver.parseText("{(1 + 2}", true));
        }
    }
}
