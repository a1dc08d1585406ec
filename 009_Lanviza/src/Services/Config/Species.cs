/*
 * Species with an identifier and a display name; ToString returns Name, so any text display of the
 * object shows the name.
 */
namespace Lanviza.Services.Config
{
    public class Species
    {
        public Species(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
