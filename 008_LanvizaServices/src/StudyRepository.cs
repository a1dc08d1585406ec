using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Lanviza.Core;
using Lanviza.Database;
using Lanviza.Database.Model;
using Lanviza.Services.Cloud;
using Microsoft.Extensions.Logging;

namespace Lanviza.Services
{
    /// <summary>
    /// Provides access to database to get/update/delete information about studies and shots.
    /// </summary>
    public class StudyRepository : IStudyRepository, IStudyInfoProvider, IStudyFailedSetter
    {
        private const int TELERAD_SENDING_FAIL_MINUTES = 20; // minute

        private readonly IDatabaseProvider _database;
        private readonly ILogger _log;

        /// <summary>
        /// Initializes a new instance of the <see cref="StudyRepository"/> class.
        /// </summary>
        /// <param name="database">DB.</param>
        /// <param name="log">log.</param>
        public StudyRepository(IDatabaseProvider database, ILogger<StudyRepository> log)
        {
            this._database = database;
            this._log = log;
        }

        /// <summary>
        /// Get Study by ID from DB
        /// </summary>
        /// <param name="studyId">Study ID</param>
        /// <returns>Study</returns>
        public async Task<Study> Get(int studyId)
        {
            using (var context = this._database.GetDatabase())
            {
                return await context.Studies
                    .Include(s => s.Patient)
                    .Include(st => st.UserCreated)
                    .Include(st => st.Shots)
                    .Include(st => st.Series)
                    .Include(st => st.Shots.Select(s => s.Series))
                    .AsNoTracking().FirstOrDefaultAsync(s => s.ID == studyId);
            }
        }

        /// <summary>
        /// Get Study by instance UID and accession number.
        /// </summary>
        /// <param name="instanceUid">Instance UID</param>
        /// <param name="accessionNumber">Accession Number</param>
        /// <returns>Enumerable list of studies</returns>
        public async Task<IEnumerable<Study>> Get(string instanceUid, string accessionNumber)
        {
            var hasAccessionNumber = !string.IsNullOrEmpty(accessionNumber);
            var hasInstanceUid = !string.IsNullOrEmpty(instanceUid);
            if (!hasAccessionNumber && !hasInstanceUid)
            {
                return Enumerable.Empty<Study>();
            }

            using (var context = _database.GetDatabase())
            {
                if (hasAccessionNumber && hasInstanceUid)
                {
                    return await context.Studies
                        .Where(s => s.DicomUID == instanceUid && s.AccessionNumber == accessionNumber)
                        .AsNoTracking()
                        .ToArrayAsync();
                }

                if (hasAccessionNumber)
                {
                    return await context.Studies
                        .Where(s => s.AccessionNumber == accessionNumber)
                        .AsNoTracking()
                        .ToArrayAsync();
                }

                return await context.Studies
                    .Where(s => s.DicomUID == instanceUid)
                    .AsNoTracking()
                    .ToArrayAsync();
            }
        }

        /// <summary>
        /// Adds study to DB.
        /// </summary>
        /// <param name="study">Study to add.</param>
        /// <returns>Study added to DB.</returns>
        public async Task<Study> Add(Study study)
        {
            using (var context = this._database.GetDatabase())
            {
                context.Studies.Add(study);
                await context.SaveChangesAsync().ConfigureAwait(false);
                return study;
            }
        }

        /// <summary>
        /// Return exposures (study with filled exposures) for a given period.
        /// </summary>
        /// <param name="from">Start date. If set to null then export for all amount of time.</param>
        /// <param name="to">End date. If set to null then export for all amount of time.</param>
        /// <returns>Exposures list.</returns>
        public async Task<IEnumerable<Study>> GetExposures(DateTime? from, DateTime? to)
        {
            using (var context = _database.GetDatabase())
            {
                var shots = context.Shots.Where(s => s.ExposureDate != null);
                if (from.HasValue)
                {
                    shots = shots.Where(s => s.ExposureDate >= from.Value);
                }

                if (to.HasValue)
                {
                    shots = shots.Where(s => s.ExposureDate <= to.Value);
                }

                var exposures = await shots
                    .GroupBy(s => s.Study)
                    .OrderBy(s => s.Key.Patient.NameLast)
                    .Select(g => new {
                        Study = g.Key,
                        Patient = g.Key.Patient,
                        User = g.Key.UserCreated,
                        Exposures = g.Count(),
                        ExposureDate = g.FirstOrDefault().ExposureDate
                })
                    .AsNoTracking()
                    .ToArrayAsync();

                return exposures.Select(e =>
                {
                    e.Study.ShotsCount = e.Exposures;
                    e.Study.Patient = e.Patient;
                    e.Study.UserCreated = e.User;
                    e.Study.ExposureDate = e.ExposureDate;
                    return e.Study;
                });
            }
        }

        /// <summary>
        /// Create study and save to DB
        /// </summary>
        /// <param name="patientName">Patient name</param>
        /// <param name="patientId">Patient ID/UID</param>
        /// <param name="patientDateOfBirth">Date of Birth</param>
        /// <param name="patientSex">Sex</param>
        /// <param name="accessionNumber">Accession number</param>
        /// <param name="description">Study description</param>
        /// <param name="referringPhysicianName">Referring physician name</param>
        /// <param name="performingPhysicianName">Performing physician name</param>
        /// <param name="scheduledDate">Scheduled data</param>
        /// <returns>True if success. False otherwise.</returns>
        public async Task<bool> CreateStudy(
            Name patientName,
            string patientId,
            DateTime? patientDateOfBirth,
            Sex patientSex,
            string accessionNumber,
            string description,
            Name referringPhysicianName,
            Name performingPhysicianName,
            DateTime? scheduledDate)
        {
            using (var context = this._database.GetDatabase())
            {
                if (await context.Studies.AnyAsync(s => s.AccessionNumber == accessionNumber))
                {
                    return false;
                }

                var patient = await context.Patients.FirstOrDefaultAsync(p => p.UID == patientId) ?? new Patient
                {
                    NameFirst = patientName.First,
                    NameMiddle = patientName.Middle,
                    NameLast = patientName.Last,
                    DOB = patientDateOfBirth,
                    Sex = patientSex,
                    UID = patientId
                };

                context.Studies.Add(new Study
                {
                    DicomUID = DicomHelper.GetUid(),
                    Patient = patient,
                    State = StudyState.New,
                    AccessionNumber = accessionNumber,
                    Description = description,
                    ReferringPhysician = referringPhysicianName.ToString(),
                    PerformingPhysician = performingPhysicianName.ToString(),
                    ScheduledDate = scheduledDate
                });

                await context.SaveChangesAsync();
                return true;
            }
        }

        /// <summary>
        /// Cancels study by setting its status as cancelled. Study information is not deleted.
        /// </summary>
        /// <param name="accessionNumber">accessionNumber.</param>
        /// <param name="patientID">patientID.</param>
        public async Task CancelStudy(string accessionNumber, string patientID)
        {
            using (var context = this._database.GetDatabase())
            {
                var dEntry = await context.Studies
                    .FirstOrDefaultAsync(s => s.AccessionNumber == accessionNumber && s.Patient.UID == patientID);
                if (dEntry != null)
                {
                    dEntry.State = StudyState.Canceled;
                    await context.SaveChangesAsync();
                }
            }
        }

        /// <summary>
        /// Gets Studies for Cloud.
        /// Studies created not longer than a year ago
        /// having at least one exposed Shot, which are done or have at least one Shot sent to the cloud.
        /// </summary>
        /// <returns>Enumerrable list of Cloud Studies.</returns>
        public async Task<IEnumerable<Cloud.CloudStudy>> GetCloudStudies()
        {
            using (var db = this._database.GetDatabase())
            {
                var targetDate = DateTime.Now.AddYears(-1);

                return await db.Studies
                    .Where(s => s.CreatedDate > targetDate &&
                            s.Shots.Any(sh => sh.ExposureDate != null) &&
                            (s.State == StudyState.Done ||
                            s.Shots.Any(sh => sh.SendingHistories.Any(h => (h.IsSent ?? false) && h.AeTitle == "GALNONIXCloud"))))
                    .Select(s =>
                    new Cloud.CloudStudy()
                    {
                        Id = s.ID,
                        PatientId = s.Patient.UID,
                        PatientName = s.Patient.NameFirst + " " + s.Patient.NameMiddle + " " + s.Patient.NameLast,
                        ExposureDate = s.Shots.Min(sh => sh.ExposureDate).Value,
                        UploadDate = s.Shots.SelectMany(sh => sh.SendingHistories.Where(h => (h.IsSent ?? false) && h.AeTitle == "GALNONIXCloud")).Any() ?
                            s.Shots.SelectMany(sh => sh.SendingHistories.Where(h => (h.IsSent ?? false) && h.AeTitle == "GALNONIXCloud")).Min(h => h.SendingDate) :
                            (DateTime?)null
                    })
                    .ToArrayAsync();
            }
        }

        /// <summary>
        /// Is study shots sent to PACS and if yes, when
        /// </summary>
        /// <param name="studyId">Study ID</param>
        /// <returns>Sent or not, when sending completed.</returns>
        public (bool? IsSent, DateTime? SendingDate) GetSendingData(
            int studyId)
        {
            using (var context = this._database.GetDatabase())
            {
                var res = context.Studies
                    .Where(s => s.ID == studyId)
                    .Select(s => new
                    {
                        LastSending = (DateTime?)s.Shots.SelectMany(sh => sh.SendingHistories.Where(h => h.IsTelerad)).Max(h => h.SendingDate),
                        IsSent = s.Shots.All(sh => !sh.ExposureDate.HasValue || sh.SendingHistories.GroupBy(h => h.AeTitle).All(g => g.Any(shh => shh.IsSent ?? false)))
                    })
                    .FirstOrDefault();
                return (res?.IsSent, res?.LastSending);
            }
        }

        /// <summary>
        /// Update state of study.
        /// </summary>
        /// <param name="study">Study to update. Study ID required, state is new state.</param>
        public async Task UpdateState(Study study)
        {
            using (var context = this._database.GetDatabase())
            {
                var dbStudy = await context.Studies.FindAsync(study.ID);
                if (dbStudy == null)
                {
                    return;
                }

                dbStudy.State = study.State;
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Gets next accession number.
        /// </summary>
        /// <returns>Next accession number.</returns>
        public decimal GetNextAccessionNumber()
        {
            using (var context = _database.GetDatabase())
            {
                return DbExtensions.GetMaxDecimalValue(context, "Studies", nameof(Study.AccessionNumber)) + 1;
            }
        }

        /// <summary>
        /// Gets studies having shots which exposure dates are in given interval.
        /// </summary>
        /// <param name="query">Studies query.</param>
        /// <param name="from">From date: from inclusive, if set to null, no adjustment of interval from.</param>
        /// <param name="to">To date: to exclusive, if set to null, no adjustment of interval to.</param>
        /// <returns>IQueryable of studies</returns>
        public static IQueryable<Study> FilterByDates(
            IQueryable<Study> query,
            DateTime? from,
            DateTime? to)
        {
            if (from != null && to != null)
            {
                query = query.Where(s =>
                    s.State == StudyState.Done &&
                        s.Shots.Any(sh => (sh.ExposureDate ?? sh.CreatedDate) >= from &&
                            (sh.ExposureDate ?? sh.CreatedDate) < to) ||
                    s.State == StudyState.Undone &&
                        s.Shots.Any(sh => (sh.ExposureDate ?? sh.CreatedDate) >= from &&
                            (sh.ExposureDate ?? sh.CreatedDate) < to) ||
                    s.State == StudyState.New &&
                        (s.ScheduledDate ?? s.CreatedDate) >= from &&
                            (s.ScheduledDate ?? s.CreatedDate) < to);
            }
            else if (from != null)
            {
                query = query.Where(s =>
                    s.State == StudyState.Done &&
                        s.Shots.Any(sh => (sh.ExposureDate ?? sh.CreatedDate) >= from) ||
                    s.State == StudyState.Undone &&
                        s.Shots.Any(sh => (sh.ExposureDate ?? sh.CreatedDate) >= from) ||
                    s.State == StudyState.New &&
                        (s.ScheduledDate ?? s.CreatedDate) >= from);
            }
            else if (to != null)
            {
                query = query.Where(s =>
                    s.State == StudyState.Done &&
                        s.Shots.Any(sh => (sh.ExposureDate ?? sh.CreatedDate) < to) ||
                    s.State == StudyState.Undone &&
                        s.Shots.Any(sh => (sh.ExposureDate ?? sh.CreatedDate) < to) ||
                    s.State == StudyState.New &&
                        (s.ScheduledDate ?? s.CreatedDate) < to);
            }
            else
            {
                query = query.Where(s => s.State == StudyState.Done || s.State == StudyState.New || s.State == StudyState.Undone);
            }

            return query;
        }

        /// <summary>
        /// Gets scheduled studies having undone and new states, with shots also.
        /// </summary>
        /// <param name="query">Studies query.</param>
        /// <param name="from">From date: from inclusive, if set to null, no adjustment of interval from.</param>
        /// <param name="to">To date: to exclusive, if set to null, no adjustment of interval to.</param>
        /// <returns>IQueryable of studies</returns>
        public static IQueryable<Study> FilterScheduledByDates(
            IQueryable<Study> query,
            DateTime? from,
            DateTime? to)
        {
            if (from != null && to != null)
            {
                query = query.Where(s =>
                    s.State == StudyState.Undone &&
                        s.Shots.Any(sh => (sh.ExposureDate ?? sh.CreatedDate) >= from &&
                            (sh.ExposureDate ?? sh.CreatedDate) < to) ||
                    (s.State == StudyState.New || s.State == StudyState.Undone) &&
                        (s.ScheduledDate ?? s.CreatedDate) >= from &&
                            (s.ScheduledDate ?? s.CreatedDate) < to);
            }
            else if (from != null)
            {
                query = query.Where(s =>
                    s.State == StudyState.Undone &&
                        s.Shots.Any(sh => (sh.ExposureDate ?? sh.CreatedDate) >= from) ||
                    (s.State == StudyState.New || s.State == StudyState.Undone) &&
                        (s.ScheduledDate ?? s.CreatedDate) >= from);
            }
            else if (to != null)
            {
                query = query.Where(s =>
                    s.State == StudyState.Undone &&
                        s.Shots.Any(sh => (sh.ExposureDate ?? sh.CreatedDate) < to) ||
                    (s.State == StudyState.New || s.State == StudyState.Undone) &&
                        (s.ScheduledDate ?? s.CreatedDate) < to);
            }
            else
            {
                query = query.Where(s => s.State == StudyState.New || s.State == StudyState.Undone);
            }

            return query;
        }

        /// <summary>
        /// Gets completed studies having done state, with shots also.
        /// </summary>
        /// <param name="query">Studies query.</param>
        /// <param name="from">From date: from inclusive, if set to null, no adjustment of interval from.</param>
        /// <param name="to">To date: to exclusive, if set to null, no adjustment of interval to.</param>
        /// <returns>IQueryable of studies</returns>
        public static IQueryable<Study> FilterCompletedByDates(
            IQueryable<Study> query,
            DateTime? from,
            DateTime? to)
        {
            if (from != null && to != null)
            {
                query = query.Where(s =>
                    s.State == StudyState.Done &&
                        s.Shots.Any(sh => (sh.ExposureDate ?? sh.CreatedDate) >= from &&
                            (sh.ExposureDate ?? sh.CreatedDate) < to));
            }
            else if (from != null)
            {
                query = query.Where(s =>
                    s.State == StudyState.Done &&
                        s.Shots.Any(sh => (sh.ExposureDate ?? sh.CreatedDate) >= from));
            }
            else if (to != null)
            {
                query = query.Where(s =>
                    s.State == StudyState.Done &&
                        s.Shots.Any(sh => (sh.ExposureDate ?? sh.CreatedDate) < to));
            }
            else
            {
                query = query.Where(s => s.State == StudyState.Done);
            }

            return query;
        }

        /// <summary>
        /// Filters studies by patient name.
        /// </summary>
        /// <param name="query">Studies query.</param>
        /// <param name="patientName">Patient name.</param>
        /// <returns>IQueryable of studies</returns>
        public static IQueryable<Study> FilterByPatientName(IQueryable<Study> query, string patientName)
        {
            if (!string.IsNullOrWhiteSpace(patientName))
            {
                query = query.Where(s =>
                    s.Patient.NameFirst.Contains(patientName) ||
                    s.Patient.NameLast.Contains(patientName) ||
                    s.Patient.NameMiddle.Contains(patientName));
            }

            return query;
        }

        /// <summary>
        /// Filters studies by patient unique identifier.
        /// </summary>
        /// <param name="query">Studies query.</param>
        /// <param name="patientUid">Patient unique identifier.</param>
        /// <returns>IQueryable of studies</returns>
        public static IQueryable<Study> FilterByPatientUid(IQueryable<Study> query, string patientUid)
        {
            if (!string.IsNullOrWhiteSpace(patientUid))
            {
                query = query.Where(s => s.Patient.UID.Contains(patientUid));
            }

            return query;
        }

        /// <summary>
        /// Gets studies with filled Patient and ShotsCount properties.
        /// </summary>
        /// <param name="query">Studies query.</param>
        /// <returns>Studies result list.</returns>
        public static async Task<IEnumerable<Study>> GetStudies(IQueryable<Study> query)
        {
            return (await query.Select(s => new
            {
                Study = s,
                Patient = s.Patient,
                ShotsCount = s.Shots.Count(),
                ExposureDate = s.Shots.Max(x => x.ExposureDate),
                LastSending = s.Shots.SelectMany(sh => sh.SendingHistories.Where(h => h.IsTelerad)).Max(h => (DateTime?)h.SendingDate),
                IsSent = s.Shots.All(sh => !sh.ExposureDate.HasValue || sh.SendingHistories.GroupBy(h => h.AeTitle).All(g => g.Any(shh => shh.IsSent ?? false)))
            })
                .AsNoTracking()
                .ToArrayAsync()
                    .ConfigureAwait(false))
                .Select(s =>
                {
                    s.Study.Patient = s.Patient;
                    s.Study.ShotsCount = s.ShotsCount;
                    s.Study.ExposureDate = s.ExposureDate;
                    s.Study.LastSending = s.LastSending;
                    s.Study.IsSent = s.IsSent;
                    return s.Study;
                });
        }

        /// <summary>
        /// Gets telerad studies with filled Patient and ShotsCount properties.
        /// </summary>
        /// <param name="query">Studies query.</param>
        /// <returns>Studies result list.</returns>
        private static async Task<IEnumerable<Study>> GetTeleradStudies(IQueryable<Study> query)
        {
            return (await query.Select(s => new
            {
                Study = s,
                Patient = s.Patient,
                ShotsCount = s.Shots.Count,
                ExposureDate = s.Shots.Max(x => x.ExposureDate),
                LastSending = (DateTime?)s.Shots.SelectMany(sh => sh.SendingHistories).Where(h => h.IsTelerad).Max(h => h.SendingDate),
                BodyParts = s.Shots.Select(sh => sh.Part),
                Histories = s.Shots.SelectMany(sh => sh.SendingHistories).Where(h => h.IsTelerad).OrderBy(h => h.ID)
            })
                .AsNoTracking()
                .ToArrayAsync()
                    .ConfigureAwait(false))
                .Select(s =>
                {
                    s.Study.Patient = s.Patient;
                    s.Study.ShotsCount = s.ShotsCount;
                    s.Study.ExposureDate = s.ExposureDate;
                    s.Study.LastSending = s.LastSending;
                    s.Study.IsSent = s.Histories.LastOrDefault()?.IsSent;
                    s.Study.BodyParts = string.Join(",", s.BodyParts);
                    return s.Study;
                });
        }

        /// <summary>
        /// Gets all studies having done, new or undone state.
        /// </summary>
        /// <param name="from">From date: from inclusive, if set to null, no adjustment of interval from.</param>
        /// <param name="to">To date: to exclusive, if set to null, no adjustment of interval to.</param>
        /// <param name="patientName">Patient name.</param>
        /// <param name="patientUid">Patient unique identifier.</param>
        /// <param name="accession">accession.</param>
        /// <returns>Studies result list.</returns>
        public async Task<IEnumerable<Study>> GetAll(
            DateTime? from = null,
            DateTime? to = null,
            string patientName = null,
            string patientUid = null,
            string accession = null)
        {
            using (var context = this._database.GetDatabase())
            {
                return await GetStudies(
                        FilterByPatientName(
                            FilterByPatientUid(
                                FilterByDates(
                                    context.Studies,
                                    from,
                                    to),
                                patientUid),
                            patientName)
                        .OrderByDescending(s =>
                            s.State == StudyState.Done ?
                                s.Shots.Max(sh => sh.ExposureDate) :
                                (DateTime?)s.CreatedDate))
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Gets completed studies having done state.
        /// </summary>
        /// <param name="from">From date: from inclusive, if set to null, no adjustment of interval from.</param>
        /// <param name="to">To date: to exclusive, if set to null, no adjustment of interval to.</param>
        /// <param name="patientName">Patient name.</param>
        /// <param name="patientUid">Patient unique identifier.</param>
        /// <returns>Studies result list.</returns>
        public async Task<IEnumerable<Study>> GetCompleted(
            DateTime? from = null,
            DateTime? to = null,
            string patientName = null,
            string patientUid = null)
        {
            using (var context = this._database.GetDatabase())
            {
                return await GetStudies(
                        FilterByPatientName(
                            FilterByPatientUid(
                                FilterCompletedByDates(
                                    context.Studies,
                                    from,
                                    to),
                                patientUid),
                            patientName)
                        .OrderByDescending(s => s.Shots.Max(sh => sh.ExposureDate)))
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Gets scheduled studies having new or undone states.
        /// </summary>
        /// <param name="from">From date: from inclusive, if set to null, no adjustment of interval from.</param>
        /// <param name="to">To date: to exclusive, if set to null, no adjustment of interval to.</param>
        /// <param name="patientName">Patient name.</param>
        /// <param name="patientUid">Patient unique identifier.</param>
        /// <returns>Studies result list.</returns>
        public async Task<IEnumerable<Study>> GetScheduled(
            DateTime? from = null,
            DateTime? to = null,
            string patientName = null,
            string patientUid = null)
        {
            using (var context = this._database.GetDatabase())
            {
                return await GetStudies(
                        FilterByPatientName(
                            FilterByPatientUid(
                                FilterScheduledByDates(
                                    context.Studies,
                                    from,
                                    to),
                                patientUid),
                            patientName)
                        .OrderByDescending(s => s.CreatedDate))
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Gets all telerad studies.
        /// </summary>
        /// <param name="from">From date: from inclusive, if set to null, no adjustment of interval from.</param>
        /// <param name="to">To date: to exclusive, if set to null, no adjustment of interval to.</param>
        /// <param name="patientName">Patient name.</param>
        /// <param name="patientUid">Patient unique identifier.</param>
        /// <returns>Studies result list.</returns>
        public async Task<IEnumerable<Study>> GetTelerad(
            DateTime? from = null,
            DateTime? to = null,
            string patientName = null,
            string patientUid = null)
        {
            Study[] teleradStudies;
            using (var context = this._database.GetDatabase())
            {
                teleradStudies = (await GetTeleradStudies(
                        FilterByPatientName(
                            FilterByPatientUid(
                                FilterTeleradByDates(
                                    context.Studies,
                                    from,
                                    to),
                                patientUid),
                            patientName)
                        .OrderByDescending(s => s.CreatedDate))
                    .ConfigureAwait(false)).ToArray();
            }

            foreach (var study in teleradStudies
                .Where(s =>
                {
                    return !s.IsSent.HasValue &&
                        s.LastSending.HasValue &&
                        (DateTime.Now - s.LastSending.Value).TotalMinutes > TELERAD_SENDING_FAIL_MINUTES;
                })
                .ToArray())
            {
                study.IsSent = false;
                await SetLastSendingFailed(study.DicomUID);
            }

            return teleradStudies;
        }

        /// <summary>
        /// Gets studies having telerad sending histories which sending dates are in given interval.
        /// </summary>
        /// <param name="query">Studies query.</param>
        /// <param name="from">From date: from inclusive, if set to null, no adjustment of interval from.</param>
        /// <param name="to">To date: to exclusive, if set to null, no adjustment of interval to.</param>
        /// <returns>IQueryable of studies</returns>
        private IQueryable<Study> FilterTeleradByDates(
            IQueryable<Study> query,
            DateTime? from,
            DateTime? to)
        {
            query = query.Where(s =>
                s.Shots.Any(sh => sh.SendingHistories.Any(h => h.IsTelerad)));

            if (from.HasValue)
            {
                query = query.Where(s =>
                    s.Shots.Any(sh => sh.SendingHistories.Any(h => h.IsTelerad && h.SendingDate >= from)));
            }

            if (to.HasValue)
            {
                query = query.Where(s =>
                    s.Shots.Any(sh => sh.SendingHistories.Any(h => h.IsTelerad && h.SendingDate < to)));
            }

            return query;
        }

        /// <summary>
        /// Gets too old studies list from DB
        /// </summary>
        /// <param name="studiesLifetime">Lifetime in years</param>
        /// <returns>Too old studies list</returns>
        public async Task<IEnumerable<Study>> GetOldStudies(int studiesLifetime)
        {
            using (var db = this._database.GetDatabase())
            {
                var targetDate = DateTime.Now.AddYears(-studiesLifetime);
                return await db.Studies
                    .Where(s => s.CreatedDate < targetDate).ToArrayAsync();
            }
        }

        /// <summary>
        /// Gets studies with oldest for them shots, after this amount of shots are deleted.
        /// Oldest here means oldest of exposure dates, or sending dates, or creation dates (if exposures are not found)
        /// (from latest for every study found to oldest for studies)
        /// </summary>
        /// <param name="numberOfShots">Number of shots to return.</param>
        /// <returns>Studies collection with old shots not returned.</returns>
        public IEnumerable<Study> GetStudiesWithOldestShots(int numberOfShots)
        {
            using (var context = this._database.GetDatabase())
            {
                var studies = context.Studies
                    .Select(s => new
                    {
                        Study = s,
                        Patient = s.Patient,
                        ShotsCount = s.Shots.Count(),
                        ExposureDate = s.Shots.Max(x => x.ExposureDate),
                        LastSending = s.Shots.SelectMany(sh => sh.SendingHistories.Where(h => h.IsTelerad)).Max(h => (DateTime?)h.SendingDate),
                    })
                    .Where(s => s.ShotsCount > 0 && (s.Study.State == StudyState.Done || s.Study.State == StudyState.Canceled))
                    .OrderBy(s => s.ExposureDate ?? s.LastSending ?? s.Study.CreatedDate)
                    .Take(numberOfShots)
                    .ToArray();

                var sum = 0;
                foreach (var study in studies)
                {
                    sum += study.ShotsCount;
                    study.Study.ShotsCount = study.ShotsCount;
                    study.Study.ExposureDate = study.ExposureDate;
                    study.Study.LastSending = study.LastSending;

                    yield return study.Study;

                    if (sum >= numberOfShots)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes study by it's ID and all associated data (shots and series, etc.).
        /// </summary>
        /// <param name="studyId">Study ID</param>
        /// <param name="db">db.</param>
        public async Task Delete(int studyId, LanvizaDb db = null)
        {
            var context = db ?? this._database.GetDatabase();
            try
            {
                this._log.LogDebug($"Deleting Study ID: {studyId}");

                var study = await context.Studies.FindAsync(studyId);
                if (study != null)
                {
                    var shotIds = context.Shots.Where(s => s.StudyID == studyId).Select(s => s.ID).ToArray();
                    context.SendingHistories.RemoveRange(context.SendingHistories.Where(h => shotIds.Contains(h.ShotID)));
                    context.RejectedShots.RemoveRange(context.RejectedShots.Where(r => shotIds.Contains(r.ShotId)));
                    context.Shots.RemoveRange(context.Shots.Where(s => s.StudyID == studyId));
                    context.Series.RemoveRange(context.Series.Where(s => s.StudyId == studyId));
                    context.Studies.Remove(study);
                    await context.SaveChangesAsync();
                }
            }
            finally
            {
                if (db == null)
                {
                    context.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets studies by dicom UID and set IsReportOpened field to true in DB.
        /// </summary>
        /// <param name="studyUid">Study UID</param>
        public async Task MarkReportOpened(string studyUid)
        {
            using (var db = this._database.GetDatabase())
            {
                foreach (var study in db.Studies.Where(s => s.DicomUID == studyUid))
                {
                    study.IsReportOpened = true;
                }

                await db.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Gets latest sending data sending state for study.
        /// </summary>
        /// <param name="studyId">Study ID.</param>
        /// <returns>True if sending is successfull, false if sending is failed and null if has not started yet.</returns>
        public bool? GetSendingState(string studyId)
        {
            using (var context = this._database.GetDatabase())
            {
                return context.Studies.Where(s => s.DicomUID == studyId)
                    .SelectMany(s => s.Shots.SelectMany(sh => sh.SendingHistories))
                    .Where(h => h.IsTelerad)
                    .OrderByDescending(h => h.ID)
                    .FirstOrDefault()?.IsSent;
            }
        }

        /// <summary>
        /// Sets last sending as failed.
        /// </summary>
        /// <param name="studyDicomId">Study dicom ID.</param>
        public async Task SetLastSendingFailed(string studyDicomId)
        {
            using (var db = this._database.GetDatabase())
            {
                var last = await db.Studies.Where(s => s.DicomUID == studyDicomId)
                    .SelectMany(s => s.Shots.SelectMany(sh => sh.SendingHistories))
                    .Where(h => h.IsTelerad)
                    .OrderByDescending(h => h.ID)
                    .FirstAsync();
                last.IsSent = false;

                await db.SaveChangesAsync();
            }
        }

        /// <inheritdoc />
        public async Task<StudyInfo> GetStudyInfo(string studyUid)
        {
            using (var db = _database.GetDatabase())
            {
                return await db.Studies
                    .Where(s => s.DicomUID == studyUid)
                    .Select(s => new StudyInfo
                    {
                        PatientName = s.Patient.NameFirst + " " + s.Patient.NameMiddle + " " + s.Patient.NameLast,
                        PatientUid = s.Patient.UID,
                        StudyDate = s.ScheduledDate ?? s.CreatedDate
                    })
                    .FirstOrDefaultAsync();
            }
        }
    }
}
