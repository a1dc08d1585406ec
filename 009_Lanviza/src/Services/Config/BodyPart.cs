/*
 * Immutable body part with a display name, an examined-part value and a body view; the constructor
 * takes the examined part before the view.
 */
namespace Lanviza.Services.Config
{
    public class BodyPart
    {
        public BodyPart(string name, string bodyPartExamined, string bodyView)
        {
            Name = name;
            BodyView = bodyView;
            BodyPartExamined = bodyPartExamined;
        }

        public string Name { get; }

        public string BodyPartExamined { get; }

        public string BodyView { get; }
    }
}
