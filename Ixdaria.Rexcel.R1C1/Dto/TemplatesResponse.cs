/*
 * Deserialized body of the templates request, holding a category list and a template list.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.R1C1.Dto
{
    public class TemplatesResponse
    {
        public List<Category> Categories { get; set; }
        public List<Template> Templates { get; set; }
    }
}
