/*
 * Persists named data fields and their per-study values, opening a fresh database context for each
 * call. GetOrAddField looks a field up by exact name and inserts it when absent. SaveStudyFields
 * uses it to resolve fields that are not yet saved (Id 0), then adds, updates or deletes each
 * study value. GetStudyFields reads a study's values, untracked, with their field definitions
 * loaded.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

using Lanviza.Database.Model;

namespace Lanviza.Services
{
    public class DataFieldRepository : IDataFieldRepository
    {
        private IDatabaseProvider _database;

        public DataFieldRepository(IDatabaseProvider database)
        {
            _database = database;
        }

        /// <summary>
        /// The lookup is untracked; when nothing matches, the new entity gets its Id from
        /// SaveChangesAsync before it is returned.
        /// </summary>
        public async Task<DataField> GetOrAddField(string name)
        {
            using var db = _database.GetDatabase();
            var field = await db.DataFields
                                .AsNoTracking()
                                .FirstOrDefaultAsync(f => f.Name == name);
            if (field is null)
            {
                field = db.DataFields.Add(new DataField { Name = name });
                await db.SaveChangesAsync();
            }

            return field;
        }

        public async Task<IEnumerable<StudyDataField>> GetStudyFields(Study study)
        {
            using var db = _database.GetDatabase();
            return await db.StudyDataFields.AsNoTracking().Include(f => f.Field).Where(f => f.Study.ID == study.ID).ToArrayAsync();
        }

        public async Task Rename(DataField field)
        {
            using var db = _database.GetDatabase();
            // SingleAsync throws if no field has that Id, so renaming a field that was never saved
            // fails instead of inserting it.
            var source = await db.DataFields.SingleAsync(f => f.Id == field.Id);
            source.Name = field.Name;
            await db.SaveChangesAsync();
        }

        public async Task SaveStudyFields(Study study, IEnumerable<StudyDataField> fields)
        {
            var studyId = study.ID;
            // A new database is required because we don't know which original items were loaded for changes to work.
            using var db = _database.GetDatabase();
            foreach (var field in fields)
            {
                var dataFieldId = field.Field.Id;
                // Try to find field or add it.
                if (dataFieldId == 0)
                {
                    // GetOrAddField opens and saves on its own context, so the new field is
                    // already in the database before the study value below refers to its Id.
                    var newField = await GetOrAddField(field.Field.Name);
                    dataFieldId = newField.Id;
                }

                // Try to find study field data.
                var studyField = await db.StudyDataFields.FirstOrDefaultAsync(f => f.StudyId == studyId && f.DataFieldId == dataFieldId);
                // New or existing value.
                if (studyField is null) // Add value.
                {
                    // IsNullOrEmpty lets a whitespace-only value create a row here, while for an
                    // existing row the IsNullOrWhiteSpace test below deletes it.
                    if (!string.IsNullOrEmpty(field.Value))
                    {
                        studyField = new StudyDataField { StudyId = studyId, DataFieldId = dataFieldId, Value = field.Value };
                        db.StudyDataFields.Add(studyField);
                    }
                }
                else if (string.IsNullOrWhiteSpace(field.Value)) // Remove blanks.
                {
                    // No value, no class.
                    db.StudyDataFields.Remove(studyField);
                }
                else
                {
                    studyField.Value = field.Value;
                }
            }

            // All adds, removals and updates from the loop are written together by this single
            // save.
            await db.SaveChangesAsync();
        }

    }
}
