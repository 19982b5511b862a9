/*
 * Deletes files older than a week from the directory of the first rolling file appender. By
 * default it uses the real file system and the appenders of the log4net repository.
 */
using System;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using log4net;
using log4net.Appender;

namespace Ixdaria.Rexcel.Addin.Utils
{
	public class LogsCleaner
	{
		private static readonly ILog Log =
			LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public const int MaxHistoryDays = 7;
		private readonly IFileSystem _fileSystem;
		private readonly IAppender[] _appenders;

		public LogsCleaner(IFileSystem fileSystem, IAppender[] appenders)
		{
			_fileSystem = fileSystem;
			_appenders = appenders;
		}

		public LogsCleaner()
			: this(new FileSystem(), GetLogManagerAppenders())
		{
		}

		public void CleanOldLogs()
		{
			Log.Info("Cleaning Logs");
			var rollingFileAppenders = _appenders
				.OfType<RollingFileAppender>()
				.ToList();

			if (rollingFileAppenders.Count == 0)
			{
				Log.Error("Cannot find file appender");
				return;
			}

			var logFullName = rollingFileAppenders[0].File;
			var logDir = _fileSystem.Path.GetDirectoryName(logFullName);

			// Every file in that directory is checked, not only log files. The cutoff keeps the
			// time of day while the file date drops it, so at 14:00 a file written seven days
			// earlier at 20:00 is removed.
			var files = _fileSystem.Directory.GetFiles(logDir)
				.Select(fileName => _fileSystem.FileInfo.FromFileName(fileName))
				.Where(f => f.LastWriteTime.Date < DateTime.Now.Subtract(TimeSpan.FromDays(MaxHistoryDays)));

			files.ToList()
				.ForEach(f =>
				{
					Log.Info("Removing old log file: " + f.Name);

					f.Delete();
				});
		}

		private static IAppender[] GetLogManagerAppenders()
		{
			return LogManager.GetRepository().GetAppenders();
		}
	}
}
