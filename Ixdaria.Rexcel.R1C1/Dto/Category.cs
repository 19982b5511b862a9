/*
 * Name and description of a template category, listed in a TemplatesResponse.
 */
namespace Ixdaria.Rexcel.R1C1.Dto
{
    public class Category
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
