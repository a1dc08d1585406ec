/*
 * Named group of BodyPartViews; a single entry is wrapped in a one-element array.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lanviza.Services.Config
{
    public struct BodyPartViewsGroup
    {
        public BodyPartViewsGroup(string name, BodyPartViews bodyPart) : this(name, new[] { bodyPart }) { }

        public BodyPartViewsGroup(string name, IEnumerable<BodyPartViews> bodyParts)
        {
            Name = name;
            // Null becomes an empty sequence, though default(BodyPartViewsGroup) still has a null
            // BodyParts.
            BodyParts = bodyParts ?? Enumerable.Empty<BodyPartViews>();
        }

        public string Name { get; }

        public IEnumerable<BodyPartViews> BodyParts { get; }

        public void Deconstruct(out string name, out IEnumerable<BodyPartViews> bodyParts)
        {
            name = Name;
            bodyParts = BodyParts;
        }
    }
}
