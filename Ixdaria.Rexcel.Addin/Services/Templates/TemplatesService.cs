/*
 * Loads the add-in's template catalogue, both categories and templates, through a client rooted at
 * the add-in v1 path. The request is keyed by the add-in version without its last part and by the
 * short form of the running Excel version. Both lists come from one request and are cached
 * together, so whichever getter runs first fills both. A failure leaves both null, so the next
 * call retries.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Common.Utils.Excel;
using Ixdaria.Rexcel.R1C1;
using Ixdaria.Rexcel.R1C1.Dto;
using log4net;

namespace Ixdaria.Rexcel.Addin.Services.Templates
{
	public class TemplatesService
	{
		private static readonly ILog Log =
			LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly R1C1Client _r1C1Client;

		private readonly TemplatesCache _cache;

		private readonly string _addinVersion;

		private readonly string _excelVersion;

		public static TemplatesService Instance { get; private set; }

		static TemplatesService()
		{
			Instance = new TemplatesService(Configuration.Instance);
		}

		private TemplatesService(Configuration configuration)
			: this(configuration, new R1C1Client(configuration, "/addin/v1/"))
		{
		}

		protected TemplatesService(Configuration configuration, R1C1Client client)
		{
			_r1C1Client = client;
			_cache = new TemplatesCache();
			_addinVersion = TrimBuildVersion(configuration.GetVersion());
			_excelVersion = EnvironmentHelper.FindExcelVersion().ToShortString();
		}

		public List<Category> GetCategories()
		{
			if (_cache.Categories == null)
				FetchAndStoreTemplatesData();

			return _cache.Categories;
		}

		public List<Template> GetTemplates()
		{
			if (_cache.Templates == null)
				FetchAndStoreTemplatesData();

			return _cache.Templates;
		}

		private void FetchAndStoreTemplatesData()
		{
			try
			{
				Log.Info($"Loading template list for addin {_addinVersion} and platform {_excelVersion}...");
				var response = _r1C1Client.GetTemplates(_addinVersion, _excelVersion).Result;

				_cache.Categories = response.Categories;
				_cache.Templates = response.Templates;

				Log.Info($"Fetched {response.Categories.Count} categories and {response.Templates.Count} templates");
			}
			catch (Exception e)
			{
				Log.Error("Error while fetching templates: " + e.Message);
				// Callers see only this exception; the underlying cause survives only as its
				// message in the log.
				throw new TemplatesNotLoadedException();
			}
		}

		private static string TrimBuildVersion(string addinVersion)
		{
			return addinVersion.Substring(0, addinVersion.LastIndexOf(".", StringComparison.InvariantCulture));
		}

		private class TemplatesCache
		{
			public List<Category> Categories { get; set; }
			public List<Template> Templates { get; set; }
		}
	}
}
