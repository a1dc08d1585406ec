/*
 * Turns the rows of an imported table (a Microsoft.Data.Analysis DataFrame) into patient, study
 * and series objects, and chooses or saves the column-to-field mappings that drive that
 * conversion. GetPatients, GetStudies and GetSeries each create one object per row first, then
 * walk the per-field sequences from GetMapped and its wrappers, pairing them with the objects by
 * position through Zip. An unmapped field still yields one placeholder per row, so the positions
 * stay aligned. GetMappings matches a new table's column names against saved file mappings, first
 * exactly and then by normalized name, and Update stores a chosen set back into a new config.
 */
using Microsoft.Data.Analysis;
using System;
using System.Collections.Generic;
using System.Linq;
using Lanviza.Common.Extensions;
using Lanviza.Config;
using Lanviza.Core;
using Lanviza.Database.Model;

namespace Lanviza.Services
{

    public static class ImportStudiesFunctionality
    {
        /// <summary>
        /// Only the first mapping for the field is used, even if there are more. With no mapping,
        /// `empty` is repeated once per row. Otherwise the column with the mapped name is read cell
        /// by cell as object, and each cell goes to the selector, including null cells. The result
        /// is lazy, so the column is read again each time the sequence is enumerated.
        /// </summary>
        public static IEnumerable<O> GetMapped<O>(DataFrame studies, IEnumerable<ImportColumnMapping> mappings, StudyField field, Func<object?, O> selector, O? empty = default) {
            var importColumnMapping = mappings.FirstOrDefault(m => m.Field == field);
            return importColumnMapping == null ?
                Enumerable.Range(0, studies.Rows.Count()).Select(i => empty!) :
                studies[importColumnMapping.ColumnName.Name].Cast<object?>().Select(selector);
        }

        /// <summary>
        /// Each cell becomes its ToString text and null cells stay null. An unmapped field gives
        /// one null per row.
        /// </summary>
        public static IEnumerable<string?> GetMapped(DataFrame studies, IEnumerable<ImportColumnMapping> mappings, StudyField field) {
            return GetMapped(studies, mappings, field, o => o?.ToString(), null);
        }

        private static IEnumerable<string?> GetUIDs(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies,mappings, StudyField.PatientUid);
        }

        /// <summary>
        /// Each cell's text, or null, is wrapped in a Name. An unmapped field gives a default Name
        /// for every row.
        /// </summary>
        private static IEnumerable<Name> GetNames(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies,mappings, StudyField.PatientName, n => new Name(n?.ToString()), new Name());
        }

        private static IEnumerable<Name> GetResponsiblePersonNames(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies,mappings, StudyField.PatientResponsiblePersonName, n => new Name(n?.ToString()), new Name());
        }

        /// <summary>
        /// Tries the mapped column in order: as a date column, then as text parsed with the
        /// mapping's Format if one is set, then as text parsed freely. A bad value becomes null
        /// instead of throwing.
        /// </summary>
        private static IEnumerable<DateTime?> GetBirthDates(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            var birthMapping = mappings.FirstOrDefault(m => m.Field == StudyField.PatientBirthDate);
            if (birthMapping != null) {
                var birthColumn = studies[birthMapping.ColumnName.Name];
                // A date column needs no parsing, so its cells are cast straight to nullable
                // DateTime.
                if (birthColumn.DataType == typeof(DateTime) || birthColumn.DataType == typeof(DateTime?)) {
                    return birthColumn.Cast<DateTime?>();
                }
                if (birthColumn.DataType == typeof(string)) {
                    if (!string.IsNullOrEmpty(birthMapping.Format)) {
                        // The null provider means the current culture is used. For example, with
                        // Format "yyyyMMdd", "20200131" gives 31 January 2020, while "31/01/2020"
                        // fails to match and gives null.
                        return birthColumn.Cast<string?>().Select(s => DateTime.TryParseExact(s, birthMapping.Format, null, System.Globalization.DateTimeStyles.None, out DateTime t) ? t : (DateTime?)null);
                    }
                    // With no Format, TryParse reads the text with current-culture rules, so the
                    // same text can give different dates on machines with different settings.
                    return birthColumn.Cast<string?>().Select(s => DateTime.TryParse(s, out DateTime t) ? t : (DateTime?)null);
                }
            }
            // This is reached when the field is unmapped or when the column is neither a date nor
            // a string column, for example numeric. Every row then gets a null birth date.
            return Enumerable.Range(0, studies.Rows.Count()).Select(i => default(DateTime?)); 
        }

        public static IEnumerable<Sex> GetSexes(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            // The cell object is compared with the exact strings "M", "F" and "O", so "m", "Male",
            // null or a non-string cell all give Sex.Unknown. An unmapped field gives Unknown for
            // every row.
            return GetMapped(studies,mappings, StudyField.PatientSex, s => s switch { "M" => Sex.Male, "F" => Sex.Female, "O" => Sex.Other, _ => Sex.Unknown }, Sex.Unknown);
        }

        private static IEnumerable<string?> GetSpecies(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies,mappings, StudyField.Species);
        }

        private static IEnumerable<string?> GetBreeds(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies,mappings, StudyField.Breed);
        }

        public static IEnumerable<Patient> GetPatients(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            // ToArray is needed because each loop below changes these same Patient instances. Over
            // a lazy Select, each Zip would create new patients, and the values set would be lost.
            var patients = Enumerable.Range(0, studies.Rows.Count()).Select(i => new Patient()).ToArray();
            foreach ((var patient, var uid)in patients.Zip(GetUIDs(studies, mappings))) {
                patient.UID = uid;
            }
            foreach ((var patient, var name) in patients.Zip(GetNames(studies, mappings))) {
                patient.NameLast = name.Last;
                patient.NameMiddle = name.Middle;
                patient.NameFirst = name.First;
            }
            foreach ((var patient, var dob) in patients.Zip(GetBirthDates(studies, mappings))) {
                patient.DOB = dob;
            }
            foreach ((var patient, var sex) in patients.Zip(GetSexes(studies, mappings))) {
                patient.Sex = sex;
            }
            foreach ((var patient, var species) in patients.Zip(GetSpecies(studies, mappings))) {
                patient.Species = species;
            }
            foreach ((var patient, var breed) in patients.Zip(GetBreeds(studies, mappings))) {
                patient.Breed = breed;
            }
            // Only the last and first parts of the responsible person's name are copied; the
            // middle part is not kept.
            foreach ((var patient, var name) in patients.Zip(GetResponsiblePersonNames(studies, mappings))) {
                patient.OwnerLast = name.Last;
                patient.OwnerFirst = name.First;
            }
            return patients;
        }

        private static IEnumerable<string?> GetStudyInstanceUIDs(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies,mappings, StudyField.StudyInstanceUid, id => id?.ToString(), null);
        }

        private static IEnumerable<string?> GetStudyAccessionNumbers(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies, mappings, StudyField.StudyAccessionNumber, id => id?.ToString(), null);
        }

        private static IEnumerable<string?> GetStudyDescriptions(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies,mappings, StudyField.StudyDescription);
        }

        private static IEnumerable<Name> GetReferringPhysicians(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies,mappings, StudyField.StudyReferringPhysicianName, n => new Name(n?.ToString()), new Name());
        }

        private static IEnumerable<Name> GetPerformingPhysicians(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies,mappings, StudyField.StudyPerformingPhysicianName, n => new Name(n?.ToString()), new Name());
        }

        private static IEnumerable<string?> GetInstitutionNames(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies,mappings, StudyField.InstitutionName);
        }

        private static IEnumerable<string?> GetRequestedProcedureIDs(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies,mappings, StudyField.RequestedProcedureId);
        }

        private static IEnumerable<string?> GetRequestedProcedureDescriptions(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies,mappings, StudyField.RequestedProcedureDescription);
        }

        private static IEnumerable<string?> GetScheduledProcedureStepIDs(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies,mappings, StudyField.ScheduledProcedureStepId);
        }

        private static IEnumerable<string?> GetScheduledProcedureStepDescriptions(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies,mappings, StudyField.ScheduledProcedureStepDescription);
        }

        public static IEnumerable<ImportedStudy> GetStudies(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            // As in GetPatients, the studies are materialized once so that every field loop fills
            // the same objects, in row order.
            var dbStudies = Enumerable.Range(0, studies.Rows.Count()).Select(i => new Study()).ToArray();
            var instUIDs = GetStudyInstanceUIDs(studies,mappings);
            var accNumbers = GetStudyAccessionNumbers(studies, mappings);
            // This three-way Zip gives each study its instance UID and accession number from the
            // same row.
            foreach ((var study, var uid, var accNumber) in dbStudies.Zip(instUIDs, accNumbers)) {
                study.DicomUID = uid;
                study.AccessionNumber = accNumber;
            }
            foreach ((var study, var name) in dbStudies.Zip(GetReferringPhysicians(studies,mappings))) {
                // The whole Name is stored as one string through Name.ToString. An unmapped field
                // stores the string of a default Name.
                study.ReferringPhysician = name.ToString();
            }
            foreach ((var study, var name) in dbStudies.Zip(GetPerformingPhysicians(studies,mappings))) {
                study.PerformingPhysician = name.ToString();
            }
            foreach ((var study, var description) in dbStudies.Zip(GetStudyDescriptions(studies,mappings))) {
                study.Description = description?.ToString();
            }
            foreach ((var study, var institutionName) in dbStudies.Zip(GetInstitutionNames(studies,mappings))) {
                study.InstitutionName = institutionName?.ToString();
            }
            // The four procedure fields are combined by row position into one ScheduledProcedure
            // per row. A row still gets one when none of the four fields is mapped, with every
            // part null.
            var procedures = GetRequestedProcedureIDs(studies, mappings).Zip(
                                GetRequestedProcedureDescriptions(studies, mappings), 
                                GetScheduledProcedureStepIDs(studies, mappings), 
                                GetScheduledProcedureStepDescriptions(studies, mappings), 
                                (procedureId, procedureDescription, stepId, stepDescription) =>
                                                 new ScheduledProcedure(procedureId?.ToString(), 
                                                                        procedureDescription?.ToString(), 
                                                                        stepId?.ToString(), 
                                                                        stepDescription?.ToString()));
            
            // Each study is paired with the procedure from its row. `procedures` is lazy, so
            // enumerating the result again builds new ScheduledProcedure objects around the same
            // Study instances.
            return dbStudies.Zip(procedures, (s, p) => new ImportedStudy(s, p));
        }

        private static IEnumerable<string?> GetModality(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies,mappings, StudyField.SeriesModality);
        }

        private static IEnumerable<string?> GetSeriesInstanceUIDs(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            return GetMapped(studies,mappings, StudyField.SeriesInstanceUid);
        }

        public static IEnumerable<Series> GetSeries(DataFrame studies, IEnumerable<ImportColumnMapping> mappings) {
            // Materialized for the same reason as the patients, so that modality and instance UID
            // land on objects that are returned.
            var series = Enumerable.Range(0, studies.Rows.Count()).Select(i => new Series()).ToArray();
            foreach ((var s, var modality, var instanceUid) in series.Zip(GetModality(studies, mappings), GetSeriesInstanceUIDs(studies, mappings))) {
                s.Modality = modality;
                s.InstanceUid = instanceUid;
            }
            return series;
        }

        /// <summary>
        /// Uses the first table that has at least one non-blank column name; with no such table, no
        /// mappings are returned. Exact name matches are tried before normalized ones. When no
        /// saved mapping matches any column, every column is returned with StudyField.None and its
        /// detected type.
        /// </summary>
        public static IEnumerable<ImportColumnMapping> GetMappings(IEnumerable<DataFrame> tables, IEnumerable<ImportFileMapping> knownMappings) {
            var table = tables.FirstOrDefault(t => t.Columns.Any(c => !string.IsNullOrWhiteSpace(c.Name)));
            if (table == null) {
                return Enumerable.Empty<ImportColumnMapping>();
            }
            var mapping = GetSimilarMappings(knownMappings, table);
            // A full match means every column was found. For example, a 5-column table whose 5
            // names all appear in one saved mapping gets a positional full mapping; 3 of 5 gives a
            // partial one.
            if (mapping.Length == table.Columns.Count) {
                return GetFullMappings(table, mapping);
            } else if (mapping.Length > 0) {
                return GetPartialMappings(table, mapping);
            }
            mapping = GetWeaklySimilarMappings(knownMappings, table);
            if (mapping.Length == table.Columns.Count) {
                return GetFullMappings(table, mapping);
            } else if (mapping.Length > 0) {
                return GetPartialMappings(table, mapping);
            }
            return table.Columns.Select(c => new ImportColumnMapping(c.Name, StudyField.None, GetColumnType(c)));
        }

        /// <summary>
        /// Pairing by position relies on the matches coming back in table column order, which the
        /// similarity lookups ensure by walking data.Columns. A full match has one entry per
        /// column, so every column is paired.
        /// </summary>
        static IEnumerable<ImportColumnMapping> GetFullMappings(DataFrame table, IEnumerable<ImportColumnMapping> mappings) {
            return mappings.Zip(table.Columns, (m, c) => GetColumnMapping(c, m)).ToArray();
        }

        static IEnumerable<ImportColumnMapping> GetPartialMappings(DataFrame table, IEnumerable<ImportColumnMapping> mappings) {
            // Keys are normalized names, and table column names are normalized the same way before
            // lookup, so this works after both the exact and the normalized pass. If two matched
            // mappings share a normalized name, ToDictionary throws an ArgumentException.
            var known = mappings.ToDictionary(m => m.ColumnName.NormalizedName, m => m);
            return table.Columns.Select(c => known.ContainsKey(TableColumnName.GetNormalizedName(c.Name)) ?
                GetColumnMapping(c, known[TableColumnName.GetNormalizedName(c.Name)]) : 
                new ImportColumnMapping(c.Name, StudyField.None, GetColumnType(c)));
        }

        static ImportColumnMapping GetColumnMapping(DataFrameColumn column, ImportColumnMapping mapping) {
             // The column name and type come from the current table, while Field, Format and
             // IsUsed come from the saved mapping. The type is detected again, so it can differ
             // from the saved one.
             return new ImportColumnMapping(column.Name, mapping.Field, GetColumnType(column), mapping.Format, mapping.IsUsed);
        }

        /// <summary>
        /// A saved file mapping with the same set of column names is replaced by the new one;
        /// otherwise the new one is appended. The result is a new ImportStudiesConfig built from
        /// that sequence.
        /// </summary>
        public static ImportStudiesConfig Update(this ImportStudiesConfig config, IEnumerable<ImportColumnMapping> mappings) {
            var existing = config.KnownMappings;
            var mapping = new ImportFileMapping(mappings);
            var mappingsByName = mapping.GetMappingsByName();
            var found = existing.FirstOrDefault(m => IsSimilar(mappingsByName, m));
            return new ImportStudiesConfig(found == null ? 
                        existing.Concat(mapping) : 
                        existing.Replace(found, mapping));
        }

        // check if all columns of the mapping are present in the table
        // assume 1 to 1 correspondence between column name and mapping name
        public static ImportColumnMapping[] GetSimilarColumns(Dictionary<string, ImportColumnMapping> mappings, DataFrame data) {
            // Columns whose name is not a key are skipped. The result follows table column order,
            // not the order of the dictionary.
            return data.Columns.Where(c => mappings.ContainsKey(c.Name)).Select(c => mappings[c.Name]).ToArray();
        }

        public static ImportColumnMapping[] GetWeaklySimilarColumns(Dictionary<string, ImportColumnMapping> mappings, DataFrame data) {
            // Same as GetSimilarColumns, but each table column name is normalized first and looked
            // up among normalized keys.
            return data.Columns.Select(c => TableColumnName.GetNormalizedName(c.Name))
                               .Where(n => mappings.ContainsKey(n))
                               .Select(n => mappings[n]).ToArray();
        }

        /// <summary>
        /// The search stops at the first file mapping that covers every column. Otherwise it keeps
        /// the one with the most matches, and on a tie the earlier one wins. For example, with 6
        /// columns, matches of 4, 4 and 6 pick the third; with only the first two, it picks the
        /// first.
        /// </summary>
        public static ImportColumnMapping[] GetSimilarMappings(IEnumerable<ImportFileMapping> fileMappings, DataFrame data) {
            var bestMapping = Array.Empty<ImportColumnMapping>();
            foreach (var mapping in fileMappings) {
                var found = GetSimilarColumns(mapping.GetMappingsByName(), data);
                if (found.Length == data.Columns.Count) {
                    bestMapping = found;
                    break;
                } else if (found.Length > bestMapping.Length) {
                    bestMapping = found;
                }
            }
            return bestMapping;
        }

        /// <summary>
        /// This works like GetSimilarMappings on normalized names. GetMappings calls it only when
        /// the exact pass matched no column at all.
        /// </summary>
        public static ImportColumnMapping[] GetWeaklySimilarMappings(IEnumerable<ImportFileMapping> fileMappings, DataFrame data) {
            var bestMapping = Array.Empty<ImportColumnMapping>();
            foreach (var mapping in fileMappings) {
                var found = GetWeaklySimilarColumns(mapping.GetMappingsByNormalizedName(), data);
                if (found.Length == data.Columns.Count) {
                    bestMapping = found;
                    break;
                } else if (found.Length > bestMapping.Length) {
                    bestMapping = found;
                }
            }
            return bestMapping;
        }

        public static bool IsSimilar(Dictionary<string, ImportColumnMapping> mapping, ImportFileMapping other) {
            // With equal counts, containment means both have the same column names. Column order,
            // fields and formats are not compared.
            return mapping.Count == other.ColumnMappings.Count() && 
                   other.ColumnMappings.All(m => mapping.ContainsKey(m.ColumnName.Name));
        }

        public static TableColumnType GetColumnType(DataFrameColumn column) {
            // The numeric check runs first, so numeric columns never reach the type tests below.
            if (column.IsNumericColumn()) {
                return TableColumnType.Numerical;
            }
            var type = column.DataType;
            if (type == typeof(string)) {
                return TableColumnType.String;
            } else if (type == typeof(DateTime)) {
                return TableColumnType.DateTime;
            } else if (type == typeof(bool)) {
                // Boolean columns count as numerical too.
                return TableColumnType.Numerical;
            }
            // Any other column type, for example char, throws with the type's name. GetMappings
            // does not catch the exception, so the caller receives it.
            throw new NotImplementedException(type.Name);
        }
    }
}
