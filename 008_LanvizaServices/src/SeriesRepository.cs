/*
 * Stores and reads Series records through Entity Framework, opening a new context from the
 * provider for each call and disposing it when the call ends. Reads are filtered by study and not
 * tracked.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Lanviza.Database;
using Lanviza.Database.Model;

namespace Lanviza.Services
{
    public class SeriesRepository : ISeriesRepository
    {
        private readonly IDatabaseProvider _database;

        public SeriesRepository(IDatabaseProvider database)
        {
            _database = database;
        }
        public async Task<Series> Add(Series series)
        {
            using (LanvizaDb context = _database.GetDatabase())
            {
                context.Series.Add(series);
                await context.SaveChangesAsync();

                // Returns the same instance that was passed in.
                return series;
            }
        }

        public async Task<IEnumerable<Series>> Get(Study study)
        {
            using (LanvizaDb context = _database.GetDatabase())
            {
                // ToArrayAsync runs the query before the context is disposed; returning the query
                // itself would leave it bound to a closed context.
                return await context.Series.AsNoTracking().Where(s => s.StudyId == study.ID).ToArrayAsync();
            }
        }
    }
}
