/*
 * Holds one acronym entry: its abbreviation, full word, description, id and numeric category.
 */
namespace Gardaria.MobileBook.DataModels
{
    public class Acronym
    {
        public string Abbreviation { get; set; }
        public string Word { get; set; }
        public string Description { get; set; }
        public int Id { get; set; }
        public int Category { get; set; }
    }
}
