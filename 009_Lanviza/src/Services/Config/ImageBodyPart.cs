/*
 * Immutable body part placed on a species image, with its examined part, its view, a linked view,
 * X and Y coordinates and a Right flag.
 */
namespace Lanviza.Services.Config
{
    public class ImageBodyPart
    {
        /// <summary>
        /// The first five parameters are all strings, so swapped arguments compile without error;
        /// speciesId is stored in the Species property.
        /// </summary>
        public ImageBodyPart(string name, string bodyPartExamined, string speciesId, string bodyView, string linkedBodyView, double x, double y, bool right)
        {
            Name = name;
            BodyPartExamined = bodyPartExamined;
            Species = speciesId;
            BodyView = bodyView;
            LinkedBodyView = linkedBodyView;
            X = x;
            Y = y;
            Right = right;
        }

        public string Name { get; }

        public string BodyPartExamined { get; }

        public string Species { get; }

        public string BodyView { get; }

        public string LinkedBodyView { get; }

        public double X { get; }

        public double Y { get; }

        public bool Right { get; }
    }
}
