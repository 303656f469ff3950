using System;
using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TermResolver;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace View4.Tests
{
	public class BaseLayoutEngineTests
	{
		private class CDictionaryLinkResolver : ILinkResolver
		{
			public Dictionary<string, object> values = new Dictionary<string, object>();
			public event EventHandler applyDataEvent;
			public object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue)
			{
				return values[a_strVarName];
			}
		}

		private static CBaseValueResolver createResolver(CDictionaryLinkResolver a_links)
		{
			CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
			CTurboDataTable strings = new CTurboDataTable("_LANGUAGE");
			strings.addColumn("ID");
			strings.addColumn("eng");
			return new CBaseValueResolver(new CBaseLanguageResourceManager(strings), a_links);
		}

		[Fact]
		public void conditionIsEvaluatedThroughTheResolverAndInvertedForIfNot()
		{
			CDictionaryLinkResolver links = new CDictionaryLinkResolver();
			links.values["&X"] = 5.0;
			CCondition condition = new CCondition() { ifType = IfType.IfNot, condition = "&X > 1" };
			CConditionEvaluator evaluator = new CConditionEvaluator(condition, createResolver(links));
			int nChanges = 0;
			evaluator.PropertyChanged += (s, e) => nChanges++;

			Assert.False(evaluator.isConst);
			evaluator.updateResult();
			Assert.False(evaluator.currentValue);
			links.values["&X"] = 0.5;
			evaluator.updateResult();
			evaluator.updateResult();
			Assert.True(evaluator.currentValue);
			Assert.Equal(1, nChanges);
			evaluator.setCurrentValue(true);
			Assert.False(evaluator.currentValue);
		}

		[Fact]
		public void emptyConditionIsConstantTrueAndANonBooleanTermThrows()
		{
			CDictionaryLinkResolver links = new CDictionaryLinkResolver();
			links.values["&X"] = 5.0;
			CBaseValueResolver resolver = createResolver(links);

			CConditionEvaluator always = new CConditionEvaluator(new CCondition(), resolver);
			Assert.True(always.isConst);
			always.updateResult();
			Assert.True(always.currentValue);

			CConditionEvaluator number = new CConditionEvaluator(new CCondition() { ifType = IfType.If, condition = "&X" }, resolver);
			Assert.Throws<FormatException>(() => number.updateResult());
		}
	}
}
