/*
 * Pairs a city name with its population and keeps a copy of the name with diacritics removed.
 * Equality and hashing use only Name, so two cities with the same name but different populations
 * count as equal. A City also compares equal to a plain string holding its name.
 */
using System;
using TortaTor.BusinessLogic.Code;

namespace TortaTor.BusinessLogic.Data
{
    public class City : IEquatable<City>, IEquatable<string>
    {
        public string Name { get; }
        public string NameNoDiacritics { get; }
        public int Population { get; }

        public City(string name, int population)
        {
            // Zero is allowed; only negative populations are rejected.
            if (population < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(Population), population.ToString(), "Population has to be larger than -1");
            }

            Name = name;
            NameNoDiacritics = name.RemoveDiacritics();
            Population = population;
        }

        public bool Equals(City other) => Name == other.Name;

        public bool Equals(string other) => Name == other;

        public override bool Equals(object obj) => (obj as City)?.Equals(this) ?? false;

        public override int GetHashCode() => Name.GetHashCode();

        public override string ToString() => Name;
    }
}
