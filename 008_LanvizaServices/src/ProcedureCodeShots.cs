/*
 * Builds and stores the shots for a scheduled procedure. AddShotsForProcedureCode asks
 * GetMatchingCode for the configured ProcedureCode, which reads a code from the procedure field
 * picked by the configured tag and falls back to other tags. It then creates and saves one shot
 * for each view of each body part. The static helpers do the field lookup and the case-insensitive
 * comparison, so they need no instance.
 */
using Lanviza.Common.Utils;
using Lanviza.Config;
using Lanviza.Database.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanviza.Services
{
    public class ProcedureCodeShots : IProcedureCodeShots
    {
        private readonly ILogger _log;
        private readonly IConfig<ProcedureCodesConfig> _config;
        private readonly IShotRepository _shots;

        public ProcedureCodeShots(
            IConfig<ProcedureCodesConfig> config,
            IShotRepository shots,
            ILogger<ProcedureCodeShots> log)
        {
            _config = config;
            _shots = shots;
            _log = log;
        }

        public async Task<IEnumerable<Shot>> AddShotsForProcedureCode(
            Series series,
            ScheduledProcedure procedure)
        {
            // Configuration is read on every call. When no code matches, no shot is created and
            // nothing reaches the repository.
            var code = GetMatchingCode(procedure, _config.Get());
            if (code == null)
            {
                _log.LogDebug("Couldn't find a mapped procedure code.");
                return Enumerable.Empty<Shot>();
            }
            _log.LogInformation($"Views for the found code {code}: {string.Join(";", code.Views)}");

            var shots = new List<Shot>();
            // Order runs across all body parts and does not restart per part, so parts with two
            // views and one view give shots ordered 0, 1, 2.
            var order = 0;

            // For each body part
            foreach (var bodyPart in code.Views)
            {
                // Add a shot for each configured view
                foreach (var view in bodyPart.Views)
                {
                    var shot = new Shot()
                    {
                        StudyID = series.StudyId,
                        SeriesId = series.ID,
                        Part = bodyPart.BodyPart ?? bodyPart.BodyPartExamined,
                        BodyPartExamined = bodyPart.BodyPartExamined ?? bodyPart.BodyPart,
                        View = view,
                        BodyView = bodyPart.BodyView,
                        Size = Core.PatientSize.Adult,
                        Order = order,
                    };

                    // The shot returned by the repository replaces the local one. Each Add is
                    // awaited before the next, so shots are stored in Order sequence.
                    shot = await _shots.Add(shot).ConfigureAwait(false);
                    shots.Add(shot);

                    order += 1;
                }
            }

            return shots;
        }

        public ProcedureCode GetMatchingCode(ScheduledProcedure procedure, ProcedureCodesConfig config)
        {
            var code = GetCode(procedure, config.CodeTag);
            // Other tags are tried only when the primary tag yields null or empty. A primary value
            // that matches no configured code returns null without trying them.
            if (string.IsNullOrEmpty(code))
            {
                _log.LogDebug("Couldn't find procedure code in {0}.", config.CodeTag);
                // Tags are tried in configured order and the first value that matches a code wins.
                foreach (var tag in config.Tags)
                {
                    code = GetCode(procedure, tag);
                    if (!string.IsNullOrEmpty(code))
                    {
                        var match = GetMatchingCode(code.Trim(), config.Codes);
                        if (match != null)
                        {
                            _log.LogDebug("Found alternative {0} code in {1} tag.", code, tag);
                            return match;
                        }
                    }
                }

                return null;
            }

            return GetMatchingCode(code.Trim(), config.Codes);
        }

        /// <summary>
        /// The configured code is trimmed and compared, ignoring case, with input the caller
        /// already trimmed, so "AB1 " in config matches "ab1". With duplicate codes the first one
        /// listed wins.
        /// </summary>
        public static ProcedureCode GetMatchingCode(string code, IEnumerable<ProcedureCode> codes) =>
            codes.FirstOrDefault(c => code.Equals(c.Code.Trim(), StringComparison.OrdinalIgnoreCase));

        public static string GetCode(ScheduledProcedure procedure, DicomTag tag)
        {
            if (tag == DicomTag.ScheduledProcedureStepID)
                return procedure.ScheduledProcedureStepID;
            if (tag == DicomTag.RequestedProcedureID)
                return procedure.RequestedProcedureID;
            if (tag == DicomTag.ScheduledProcedureStepDescription)
                return procedure.ScheduledProcedureStepDescription;
            if (tag == DicomTag.RequestedProcedureDescription)
                return procedure.RequestedProcedureDescription;

            // An unsupported tag throws, even from the fallback list, and this ends the whole
            // lookup.
            throw new NotImplementedException($"Unkown procedure code tag {tag}.");
        }
    }
}
