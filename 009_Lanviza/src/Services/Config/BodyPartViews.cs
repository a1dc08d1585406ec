/*
 * Value type that ties a body part to its examined-part code, its body view and its list of views.
 */
using System.Collections.Generic;
using System.Linq;
using Lanviza.Core;

namespace Lanviza.Services.Config
{
    public struct BodyPartViews
    {
        /// <summary>
        /// The single-view form wraps the string in a one-element array, so a null view gives one
        /// null entry, not an empty list.
        /// </summary>
        public BodyPartViews(string bodyPart, CodeString bodyPartExamined, string bodyView, string view)
            : this(bodyPart, bodyPartExamined, bodyView, new[] { view })
        { }

        public BodyPartViews(string bodyPart, CodeString bodyPartExamined, string bodyView, IEnumerable<string> views)
        {
            BodyPart = bodyPart;
            BodyPartExamined = bodyPartExamined;
            BodyView = bodyView;
            // Null views become an empty sequence, but default(BodyPartViews) skips the
            // constructor and leaves Views null.
            Views = views ?? Enumerable.Empty<string>();
        }

        public string BodyView { get; }

        public string BodyPart { get; }

        public CodeString BodyPartExamined { get; }
        public IEnumerable<string> Views { get; }

        /// <summary>
        /// Yields only the part name and the views; BodyPartExamined and BodyView are left out.
        /// </summary>
        public void Deconstruct(out string bodyPart, out IEnumerable<string> views)
        {
            bodyPart = BodyPart;
            views = Views;
        }
    }
}
