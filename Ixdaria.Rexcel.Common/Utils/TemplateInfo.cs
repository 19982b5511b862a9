/*
 * Immutable record of a workbook's template name, numeric version and file id, filled in by
 * TemplatesWatcher from custom document properties.
 */
namespace Ixdaria.Rexcel.Common.Utils
{
    /// <summary>The Ixdaria template a workbook was created from.</summary>
    public class TemplateInfo
    {
        public string Name { get; }
        public int Version { get; }
        public string FileId { get; }

        public TemplateInfo(string name, int version, string fileId)
        {
            Name = name;
            Version = version;
            FileId = fileId;
        }
    }
}
