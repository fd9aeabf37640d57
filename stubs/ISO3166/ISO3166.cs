// Replacement for the ISO3166 country table (a single-file helper the game imported): the countries of
// the campaign's seasons and cards, by their two-letter code.
using System.Collections.Generic;

namespace ISO3166
{
    public class Country
    {
        public static readonly Dictionary<string, Country> CountryByCode = new Dictionary<string, Country>
        {
            { "BR", new Country("Brazil") },
            { "CH", new Country("Switzerland") },
            { "FR", new Country("France") },
            { "HU", new Country("Hungary") },
            { "NG", new Country("Nigeria") },
            { "PL", new Country("Poland") },
            { "PT", new Country("Portugal") },
            { "SE", new Country("Sweden") },
        };

        public readonly string Name;

        private Country(string name)
        {
            Name = name;
        }
    }
}
