/*
 * Keeps one cached TemplateInfo for the workbook that Excel last activated, opened or created, so
 * callers can ask cheaply whether it came from an Ixdaria template. Init must run once Excel's
 * application object exists: it hooks the three workbook events and reads the active workbook at
 * once. Each event replaces the cache by reading the workbook's custom document properties; a
 * workbook without the name property clears it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ExcelDna.Integration;
using log4net;
using Microsoft.Office.Interop.Excel;

namespace Ixdaria.Rexcel.Common.Utils
{
    /// <summary>
    /// Tracks whether the active workbook was created from an Ixdaria template: its custom document properties
    /// Ixdaria.TemplateName, Ixdaria.TemplateVersion and Ixdaria.TemplateFileId, read when a workbook becomes active.
    /// </summary>
    public class TemplatesWatcher
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public const string NameProperty = "Ixdaria.TemplateName";
        public const string VersionProperty = "Ixdaria.TemplateVersion";
        public const string FileIdProperty = "Ixdaria.TemplateFileId";

        public static TemplatesWatcher Instance { get; } = new TemplatesWatcher();

        private TemplateInfo _currentTemplateInfo;

        private TemplatesWatcher()
        {
        }

        public void Init()
        {
            // Outside Excel, where there is no interop Application, nothing is hooked and the
            // cache stays null.
            if (!(ExcelDnaUtil.Application is Application application))
            {
                return;
            }

            application.WorkbookActivate += OnWorkbookActivated;
            application.WorkbookOpen += OnWorkbookActivated;
            application.NewWorkbook += OnWorkbookActivated;
            // ActiveWorkbook is null when no workbook is open, which clears the cache.
            OnWorkbookActivated(application.ActiveWorkbook);
        }

        public bool IsCurrentFileBasedOnTemplate()
        {
            return _currentTemplateInfo != null;
        }

        public TemplateInfo GetCurrentFileTemplateInfo()
        {
            return _currentTemplateInfo;
        }

        private void OnWorkbookActivated(Workbook workbook)
        {
            _currentTemplateInfo = workbook == null ? null : ReadTemplateInfo(workbook);
            if (_currentTemplateInfo != null)
            {
                Log.Info($"Workbook {workbook.Name} is based on template {_currentTemplateInfo.Name} v{_currentTemplateInfo.Version}");
            }
        }

        private static TemplateInfo ReadTemplateInfo(Workbook workbook)
        {
            var properties = new Dictionary<string, object>();
            // A later property with the same name overwrites an earlier one in the dictionary.
            foreach (dynamic property in workbook.CustomDocumentProperties)
            {
                properties[(string)property.Name] = property.Value;
            }

            if (!properties.TryGetValue(NameProperty, out var name))
            {
                return null;
            }

            // A missing version or file id is tolerated: Convert.ToInt32(null) gives 0 and the
            // file id becomes an empty string. A version string that is not numeric throws
            // FormatException.
            properties.TryGetValue(VersionProperty, out var version);
            properties.TryGetValue(FileIdProperty, out var fileId);
            return new TemplateInfo(name.ToString(), Convert.ToInt32(version), fileId?.ToString() ?? "");
        }
    }
}
