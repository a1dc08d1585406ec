using System.Collections.Generic;
using Lanviza.Services.Config;

namespace Lanviza.Services
{
    /// <summary>
    /// The species, body parts and views the program knows; the program hands it in.
    /// </summary>
    public interface IBodyPartViewsService
    {
        IEnumerable<Species> GetSpecies();

        IEnumerable<BodyPart> GetBodyParts(string speciesId);

        IEnumerable<string> GetBodyPartViews(string speciesId, string bodyView, string bodyPartName);
    }
}
