/*
 * Describes one template listed in a TemplatesResponse: text fields, file, thumbnail and
 * documentation URLs, an integer version, and its categories as plain strings.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.R1C1.Dto
{
    public class Template
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Subcategory { get; set; }
        public string FileUrl { get; set; }
        public string ThumbnailUrl { get; set; }
        public string DocumentationUrl { get; set; }
        public int Version { get; set; }
        public string ReleaseDescription { get; set; }

        public List<string> Categories { get; set; }
    }
}
