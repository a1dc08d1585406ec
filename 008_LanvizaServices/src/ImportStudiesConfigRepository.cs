/*
 * Gives the shared app-data repository a settings name and an empty-mapping fallback for
 * import-study settings.
 */
using System;
using Microsoft.Extensions.Logging;
using Lanviza.Config;

namespace Lanviza.Services
{
    public class ImportStudiesConfigRepository : AppDataConfigRepository<ImportStudiesConfig>
    {
        public ImportStudiesConfigRepository(ILogger<ImportStudiesConfigRepository> log) : base(log)
        {
        }
        protected override string FileName => "ImportStudiesConfig";
        /// <summary>
        /// Each read of this property builds a new instance, so callers never share one default
        /// object.
        /// </summary>
        protected override ImportStudiesConfig Default => new ImportStudiesConfig(Array.Empty<ImportFileMapping>());
    }
}
