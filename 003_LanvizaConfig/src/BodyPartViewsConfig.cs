/*
 * Describes one set of radiographic views: a species, view, body part and examined-part text, plus
 * the list of view names, and it serves as an element of ProcedureCode.Views. Every constructor
 * with arguments funnels into the five-argument one, which copies the views into a new list. The
 * parameterless constructor leaves the strings null and the list empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lanviza.Config
{
  public class BodyPartViewsConfig
  {
    public BodyPartViewsConfig()
    {
      Views = new List<string>();
    }

    public BodyPartViewsConfig(string species, string bodyView, string bodyPart, string bodyPartExamined)
      : this(species, bodyView, bodyPart, bodyPartExamined, Enumerable.Empty<string>())
    {
    }

    public BodyPartViewsConfig(string species, string bodyView, string bodyPart, string bodyPartExamined, IEnumerable<string> partViews)
    {
      Species = species;
      BodyView = bodyView;
      BodyPart = bodyPart;
      BodyPartExamined = bodyPartExamined;
      // ToList copies the caller's sequence, so later changes to that sequence don't show here. A
      // null partViews throws ArgumentNullException.
      Views = partViews.ToList();
    }

    public BodyPartViewsConfig(string species, string bodyView, string bodyPart, string bodyPartExamined, params string[] partViews)
      : this(species, bodyView, bodyPart, bodyPartExamined, partViews.AsEnumerable())
    {
    }

    public string Species { get; set; }

    public string BodyView { get; set; }

    public string BodyPart { get; set; }

    public string BodyPartExamined { get; set; }

    /// <summary>
    /// With Replace, Newtonsoft assigns a freshly built list instead of adding the JSON items into
    /// the empty list the parameterless constructor created.
    /// </summary>
    [Newtonsoft.Json.JsonProperty(ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace)]
    public IEnumerable<string> Views { get; set; }

    /// <summary>
    /// BodyPartExamined is left out of the text: species Dog, view VD, part Thorax and views A and
    /// B give "Dog VD Thorax A, B".
    /// </summary>
    public override string ToString() => $"{Species} {BodyView} {BodyPart} {string.Join(", ", Views)}";
  }
}
