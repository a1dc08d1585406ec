/*
 * Reads procedure codes from four columns of a table and links each one to a known body part and
 * its views. GetAllBodyParts gathers body parts across all species, and each row's body-part text
 * is matched against them by case-insensitive substring. The row's view text is then matched the
 * same way against the matched part's views. Rows with a blank code are skipped, and a blank
 * description falls back to the code.
 */
using System.Collections.Generic;

using Lanviza.Config;
using Lanviza.Services.Config;
using System;

using System.Linq;

namespace Lanviza.Services
{
    public class ImportProcedureCodes : IImportProcedureCodes
    {
        private readonly IBodyPartViewsService _bodyParts;

        public ImportProcedureCodes(IBodyPartViewsService bodyParts)
        {
            _bodyParts = bodyParts;
        }

        public IEnumerable<ProcedureCode> Import(ITable table, TableColumn codeColumn, TableColumn descriptionColumn,
                                                 TableColumn bodyPartColumn, TableColumn viewsColumn)
        {
            // GetAllBodyParts is a lazy iterator, so the body-part service is queried again for
            // each row that has body-part text.
            var knownBodyParts = GetAllBodyParts();
            foreach (var (code, description, bodyParts, views) 
                in table.GetValues(codeColumn).Zip(table.GetValues(descriptionColumn),
                                                   table.GetValues(bodyPartColumn),
                                                   table.GetValues(viewsColumn)))
            {
                // A CSV table gives blank cells as empty strings, an XLSX table as null.
                if (string.IsNullOrWhiteSpace(code))
                {
                    continue;
                }

                var bodyModels = FindKnownBodyPartAndViews(bodyParts, views, knownBodyParts);

                // The code is trimmed, but a blank description is replaced by the untrimmed code;
                // a non-blank description is trimmed.
                yield return new ProcedureCode(code.Trim(), string.IsNullOrWhiteSpace(description) ? code : description.Trim(), bodyModels);
            }
        }

        /// <summary>
        /// Blank view text selects every known view. Otherwise each known view whose name occurs
        /// anywhere in the text, ignoring case, is kept; for example, "AP and lateral" keeps known
        /// views "AP" and "Lateral".
        /// </summary>
        private static IEnumerable<string> FindViewsOrDefault(string views, IEnumerable<string> knownViews)
        {
            if (string.IsNullOrWhiteSpace(views))
            {
                // No known views, assumes all know views
                foreach (var view in knownViews)
                {
                    yield return view;
                }

                yield break;
            }

            foreach (var view in knownViews)
            {
                if (views.IndexOf(view, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    yield return view;
                }
            }
        }
        /// <summary>
        /// Yields at most one entry: the first known body part, in service order, whose name occurs
        /// in the row's text, with its views narrowed. When one known name contains another,
        /// whichever comes first wins, and blank text or no match yields nothing.
        /// </summary>
        private static IEnumerable<BodyPartViewsConfig> FindKnownBodyPartAndViews(string bodyPart, string views,
                                                                                  IEnumerable<BodyPartViewsConfig> knownBodyParts)
        {
            if (string.IsNullOrWhiteSpace(bodyPart))
            {
                yield break;
            }

            foreach (var entry in knownBodyParts)
            {
                if (bodyPart.IndexOf(entry.BodyPart, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var knownViews = FindViewsOrDefault(views, entry.Views);
                    yield return new BodyPartViewsConfig(entry.Species, entry.BodyView, entry.BodyPart, entry.BodyPartExamined, knownViews);

                    // Can't have more then one but there could be an empty match
                    break;
                }
            }
        }

        private IEnumerable<BodyPartViewsConfig> GetAllBodyParts()
        {
            var seenBodyParts = new HashSet<string>();
            foreach (var species in _bodyParts.GetSpecies())
            {
                foreach (var bodyPart in _bodyParts.GetBodyParts(species.Id))
                {
                    // Names are deduplicated across species, so a body part shared by several
                    // species is kept only with the first species that GetSpecies returns.
                    if (seenBodyParts.Contains(bodyPart.Name)) continue;
                    seenBodyParts.Add(bodyPart.Name);
                    var views = _bodyParts.GetBodyPartViews(species.Id, bodyPart.BodyView, bodyPart.Name);
                    yield return new BodyPartViewsConfig(species.Id, bodyPart.BodyView, bodyPart.Name, bodyPart.BodyPartExamined, views);
                }
            }
        }
    }
}
