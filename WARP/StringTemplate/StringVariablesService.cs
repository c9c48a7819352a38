/*
 * Expands placeholders in a template string: environment variables are substituted first, then
 * each imported provider rewrites the result in turn, so every provider sees the output of the
 * ones before it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.StringTemplate;

namespace TelriRa.AutomationPortal.StringTemplate
{
	[Export(typeof(IStringVariablesService))]
	public class StringVariablesService : IStringVariablesService
	{
		readonly IEnumerable<IStringVariableProvider> _stringVariableProviders;

		[ImportingConstructor]
		public StringVariablesService([ImportMany]IEnumerable<IStringVariableProvider> stringVariableProviders)
		{
			_stringVariableProviders = stringVariableProviders;
		}

		public string ExpandVariables(string template, object context)
		{
			// Null or empty templates yield an empty string without consulting any provider.
			if (string.IsNullOrEmpty(template))
			{
				return string.Empty;
			}

			string expanded = Environment.ExpandEnvironmentVariables(template);
			foreach (IStringVariableProvider provider in _stringVariableProviders)
			{
				expanded = provider.ExpandVariables(expanded, context);
			}

			return expanded;
		}

		public string ExpandVariables(string template)
		{
		    // Providers receive a null context through this overload.
		    return ExpandVariables(template, null);
		}
	}
}
