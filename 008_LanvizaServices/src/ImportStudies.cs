/*
 * Imports study rows from CSV or XLSX spreadsheets into the patient, study and series
 * repositories, and manages the column mappings used to read them. The mapping calls load the file
 * as DataFrame tables and let ImportStudiesFunctionality match columns against the configured
 * known mappings. SaveMappings merges the chosen mappings back into the config. Both import entry
 * points end in SaveStudies, which turns each row into a patient, a study and a series, skips
 * studies already stored, and fills in missing UIDs and series numbers before saving.
 */
using Microsoft.Data.Analysis;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanviza.Config;
using Lanviza.Core;
using Lanviza.Database.Model;

namespace Lanviza.Services
{
    public class ImportStudies : IImportStudies
    {
        readonly IConfigRepository<ImportStudiesConfig> _config;
        readonly IProcedureCodeShots _procedureShots;
        readonly IStudyRepository _studies;
        readonly IPatientRepository _patients;
        readonly ISeriesRepository _series;
        /// <summary>
        /// Allows one holder at a time, so concurrent SaveStudies calls on this instance run one
        /// after another and each duplicate check sees studies saved by earlier calls.
        /// </summary>
        readonly System.Threading.SemaphoreSlim _sync = new System.Threading.SemaphoreSlim(1, 1);

        public ImportStudies(
            IConfigRepository<ImportStudiesConfig> config, 
            IProcedureCodeShots procedureShots,
            IStudyRepository studies,
            IPatientRepository patients,
            ISeriesRepository series
            )
        {
            _config = config;
            _procedureShots = procedureShots;
            _studies = studies;
            _patients = patients;
            _series = series;
        }
        

        /// <summary>
        /// A CSV file gives a single table, so it is wrapped in a one-element sequence to use the
        /// same table-based mapping logic as XLSX files.
        /// </summary>
        public IEnumerable<ImportColumnMapping> GetCsvMappings(string fileName) =>
            ImportStudiesFunctionality.GetMappings(
                Enumerable.Repeat(DataFrame.LoadCsv(fileName), 1), 
                _config.Get().KnownMappings);

        public IEnumerable<ImportColumnMapping> GetXlsxMappings(string fileName) =>
            ImportStudiesFunctionality.GetMappings(
                XlsxTableExtractor.GetTables(fileName),
                _config.Get().KnownMappings);

        /// <summary>
        /// Merges the given mappings into the current config via Update and saves the result.
        /// </summary>
        public Task SaveMappings(IEnumerable<ImportColumnMapping> mappings) =>
            _config.Save(ImportStudiesFunctionality.Update(_config.Get(), mappings));

        public async Task ImportStudiesXlsx(string studiesToImport, IEnumerable<ImportColumnMapping> mappings, User by, IProgress<double> progress)
        {
            var tables = XlsxTableExtractor.GetTables(studiesToImport);
            var done = 0;
            foreach (var table in tables)
            {
                // offset counts the tables finished before this one, and each table's progress p
                // is shifted and scaled by it: with 3 tables, p = 0.5 on the second table reports
                // (1 + 0.5) / 3 = 0.5.
                var offset = done++;
                var fullProgress = new Progress<double>(p => { progress.Report((offset + p) / tables.Count()); });
                await SaveStudies(table, mappings, by, fullProgress);
            }
        }

        public Task ImportStudiesCsv(string studiesToImport, IEnumerable<ImportColumnMapping> mappings, User by, IProgress<double> progress)
        {
            var table = DataFrame.LoadCsv(studiesToImport);
            return SaveStudies(table, mappings, by, progress);
        }

        public async Task SaveStudies(DataFrame studies, IEnumerable<ImportColumnMapping> mappings, User by, IProgress<double> progress)
        {
            // The finally block releases the semaphore even when a repository call throws.
            await _sync.WaitAsync().ConfigureAwait(false);
            try
            {
                var patients = ImportStudiesFunctionality.GetPatients(studies, mappings);
                var imports = ImportStudiesFunctionality.GetStudies(studies, mappings);
                var series = ImportStudiesFunctionality.GetSeries(studies, mappings);

                var studiesCount = patients.Count();
                int number = 0;

                // Zip pairs the three per-row sequences by position and stops at the end of the
                // shortest one.
                foreach (var (studyPatient, importStudy, serie) in patients.Zip(imports, series))
                {
                    number++;

                    // A stored study with the same DicomUID and AccessionNumber counts as already
                    // imported, so the row is skipped and reports no progress.
                    var duplicated = await _studies.Get(importStudy.Study.DicomUID, importStudy.Study.AccessionNumber)
                        .ConfigureAwait(false);
                    if (!duplicated.Any())
                    {
                        if (string.IsNullOrEmpty(studyPatient.UID))
                            studyPatient.UID = DicomHelper.GetUid();
                        var patient = await _patients
                            .GetOrAdd(studyPatient)
                            .ConfigureAwait(false);
                        importStudy.Study.PatientID = patient.ID;

                        if (string.IsNullOrEmpty(importStudy.Study.DicomUID))
                            importStudy.Study.DicomUID = DicomHelper.GetUid();

                        importStudy.Study.UserCreatedID = by.ID;

                        var savedStudy = await _studies.Add(importStudy.Study).ConfigureAwait(false);
                        var studySeries = await _series.Get(savedStudy).ConfigureAwait(false);
                        // The new series number is one past the highest existing number for the
                        // saved study; when the study has no series, the Number of a new Series is
                        // used as the base.
                        int nr = studySeries.DefaultIfEmpty(new Series()).Max(s => s.Number);

                        serie.StudyId = savedStudy.ID;
                        serie.Number = nr + 1;
                        serie.Created = DateTime.Now;

                        if (string.IsNullOrEmpty(serie.InstanceUid))
                            serie.InstanceUid = DicomHelper.GetUid();

                        await _series.Add(serie).ConfigureAwait(false);

                        await _procedureShots.AddShotsForProcedureCode(serie, importStudy.Procedure)
                            .ConfigureAwait(false);

                        // Reports rows processed over the patient row count, so the third of four
                        // rows reports 0.75.
                        progress.Report(number / (double) studiesCount);
                    }
                }
            }
            finally
            {
                _sync.Release();
            }
        }
    }
}
