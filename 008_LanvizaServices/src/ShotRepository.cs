/*
 * Stores and queries shot records through Entity Framework contexts taken from the injected
 * provider. Each data method opens its own context in a using block, does one read or write, and
 * disposes it, so no tracked state carries from one call to the next. Entities returned by a
 * method are detached from any later context. Several setters report success by checking that
 * SaveChangesAsync wrote exactly one row. The report methods filter through FilterDates and
 * FilterUsers, then group and aggregate inside the database query.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Lanviza.Core;
using Lanviza.Database;
using Lanviza.Database.Model;
using Lanviza.Models.Shots;
using Lanviza.Services.Properties;

namespace Lanviza.Services
{
	public class ShotRepository : IShotRepository
	{
		/// <summary>
		/// Source of a fresh context for every call; no context is kept between methods.
		/// </summary>
		private readonly IDatabaseProvider _database;

		public ShotRepository(IDatabaseProvider database)
		{
			_database = database;
		}

		/// <summary>
		/// Only a zero studyId is rejected; negative values pass. A null createdDate becomes the
		/// local DateTime.Now. The ID is read after saving, so a store-generated key has been
		/// filled in.
		/// </summary>
		public async Task<int> Add(int studyId, string bodyView = null, string bodyPart = null, string bodyPartExamined = null,
			string bodyPartView = null, PatientSize patientSize = PatientSize.Medium, DateTime? createdDate = null, DateTime? exposureDate = null,
			string comment = null)
		{
			if (studyId == 0)
			{
				throw new ArgumentOutOfRangeException(nameof(studyId));
			}

			using (var context = _database.GetDatabase())
			{
				var shot = new Shot
				{
					StudyID = studyId,
					BodyView = bodyView,
					Part = bodyPart,
					BodyPartExamined = bodyPartExamined,
					View = bodyPartView,
					Size = patientSize,
					CreatedDate = createdDate ?? DateTime.Now,
					ExposureDate = exposureDate,
					Comment = comment
				};
				context.Shots.Add(shot);
				await context.SaveChangesAsync();
				return shot.ID;
			}
		}

		/// <summary>
		/// Saves the caller's entity without checks and returns that same instance, now carrying
		/// any generated values. ConfigureAwait(false) lets the rest of the method run without the
		/// captured context.
		/// </summary>
		public async Task<Shot> Add(Shot shot)
		{
			using (var context = _database.GetDatabase())
			{
				context.Shots.Add(shot);
				await context.SaveChangesAsync().ConfigureAwait(false);
				return shot;
			}
		}

		/// <summary>
		/// Returns null when no shot matches. The query is untracked, and Series is loaded eagerly
		/// so it can still be read after the context is disposed.
		/// </summary>
		public async Task<Shot> Get(int shotId)
		{
			if (shotId == 0)
			{
				throw new ArgumentOutOfRangeException(nameof(shotId));
			}


			using (var context = _database.GetDatabase())
			{
				return await context.Shots.AsNoTracking()
					.Include(s => s.Series)
					.FirstOrDefaultAsync(s => s.ID == shotId);
			}
		}

		/// <summary>
		/// FirstAsync throws when the shot is missing. The callback changes a tracked entity, so
		/// its edits are picked up by the save that follows. Series is loaded so the callback can
		/// use it.
		/// </summary>
		public async Task<Shot> Update(int shotId, Action<Shot> update)
		{
			using (var context = _database.GetDatabase())
			{
				var shot = await context.Shots.Include(s => s.Series).FirstAsync(s => s.ID == shotId);
				update(shot);
				await context.SaveChangesAsync();

				return shot;
			}
		}

		/// <summary>
		/// An unknown id does nothing: nothing is saved and no error is raised.
		/// </summary>
		public async Task Restore(int shotId)
		{
			using (var context = _database.GetDatabase())
			{
				var shot = await context.Shots.FindAsync(shotId);
				if (shot != null)
				{
					shot.IsDeleted = false;
					await context.SaveChangesAsync();
				}
			}
		}

		/// <summary>
		/// Soft delete: the row stays and only IsDeleted is set, so Restore can undo it. Returns
		/// false without saving when the shot is not found.
		/// </summary>
		public async Task<bool> MarkAsDeleted(int shotId)
		{
			using (Lanviza.Database.LanvizaDb context = _database.GetDatabase())
			{
				Shot shot = await context.Shots.FindAsync(new object[]
				{
					shotId
				});
				bool result;
				if (shot == null)
				{
					result = false;
				}
				else
				{
					shot.IsDeleted = true;
					await context.SaveChangesAsync();
					result = true;
				}
				return result;
			}
		}

		/// <summary>
		/// Projects only the three needed columns. SingleAsync throws unless exactly one shot has
		/// this id.
		/// </summary>
		public async Task<(DateTime StudyCreatedDate, int StudyID, DateTime CreatedDate)> GetShotImagePathInfoAsync(int shotId)
		{
			using (var context = _database.GetDatabase())
			{
				var data = await context.Shots
					.Where(s => s.ID == shotId)
					.Select(s => new
					{
						StudyCreatedDate = s.Study.CreatedDate,
						s.StudyID,
						s.CreatedDate
					}).SingleAsync();
				return (data.StudyCreatedDate, data.StudyID, data.CreatedDate);
			}
		}
		/// <summary>
		/// Blocking twin of GetShotImagePathInfoAsync, running the same projection.
		/// </summary>
		public (DateTime StudyCreatedDate, int StudyID, DateTime CreatedDate) GetShotImagePathInfo(int shotId)
		{
			using (var context = _database.GetDatabase())
			{
				var data = context.Shots
					.Where(s => s.ID == shotId)
					.Select(s => new
					{
						StudyCreatedDate = s.Study.CreatedDate,
						s.StudyID,
						s.CreatedDate
					}).Single();
				return (data.StudyCreatedDate, data.StudyID, data.CreatedDate);
			}
		}

		/// <summary>
		/// DefaultIfEmpty keeps Min defined on an empty table. With no shots the result is today at
		/// midnight; otherwise it is the earliest CreatedDate.
		/// </summary>
		public async Task<DateTime> GetFirstShotDate()
		{
			using (var context = _database.GetDatabase())
			{
				return await context.Shots
					.Select(s => s.CreatedDate)
					.DefaultIfEmpty(DateTime.Today).MinAsync();
			}
		}

		/// <summary>
		/// Only shots with an exposure date count. When none exist, today's date is returned.
		/// </summary>
		public async Task<DateTime> GetFirstExposureDate()
		{
			using (var context = _database.GetDatabase())
			{
				return await context.Shots
					.Where(s => s.ExposureDate != null)
					.Select(s => s.ExposureDate.Value)
					.DefaultIfEmpty(DateTime.Today).MinAsync();
			}
		}

        /// <summary>
        /// Returns null when the shot is missing or has no series.
        /// </summary>
        public async Task<Series> GetSeries(int shotId)
        {
            using (var context = _database.GetDatabase())
            {
                return await context.Shots.Where(s => s.ID == shotId)
                    .Select(s => s.Series)
                    .FirstOrDefaultAsync();
            }
        }

        /// <summary>
        /// Returns true only when exactly one row was written.
        /// </summary>
        public async Task<bool> SetSeries(int shotId, int seriesId)
        {
            using (var context = _database.GetDatabase())
            {
                var shot = await context.Shots.FindAsync(shotId);
                shot.SeriesId = seriesId;
                return await context.SaveChangesAsync() == 1;
            }
        }

        public async Task<bool> SetSopInstanceUid(int shotId, string sopInstanceUid)
        {
            using (var context = _database.GetDatabase())
            {
                var shot = await context.Shots.FindAsync(shotId);
                shot.SopInstanceUid = sopInstanceUid;
                return await context.SaveChangesAsync() == 1;
            }
        }

        /// <summary>
        /// Copies only Modality onto the stored series found by the argument's ID; the argument's
        /// other fields are ignored.
        /// </summary>
        public async Task<bool> UpdateModality(Series series)
        {
            using var context = _database.GetDatabase();
            var entity = await context.Series.FindAsync(series.ID);
            entity.Modality = series.Modality;
            return await context.SaveChangesAsync() == 1;
        }

        /// <summary>
        /// Same pattern as UpdateModality, but for Description.
        /// </summary>
        public async Task<bool> UpdateDescription(Series series)
        {
            using var context = _database.GetDatabase();
            var entity = await context.Series.FindAsync(series.ID);
            entity.Description = series.Description;
            return await context.SaveChangesAsync() == 1;
        }

        /// <summary>
        /// Produces one row per distinct (Part, View) pair, sorted by Projection and then Position.
        /// For example, three Chest/PA shots and one Chest/LAT shot give two rows, with counts 3
        /// and 1.
        /// </summary>
        public async Task<IEnumerable<ProjectionAnalysisReport>> GetShotsProjectionAnalysis(DateTime? from, DateTime? to, IEnumerable<int> usersIds)
        {
            using (var context = _database.GetDatabase())
            {
                var reportData = await context.Shots.AsQueryable().FilterDates(from, to).FilterUsers(usersIds).GroupBy(s => new {Projection = s.Part, Position = s.View})
                    .Select(r => new ProjectionAnalysisReport
                    {
                        Projection = r.Key.Projection,
                        Position = r.Key.Position,
                        Count = r.Count()
                    }).OrderBy(p => new {p.Projection, p.Position}).ToListAsync();

                return reportData;
            }
        }

        /// <summary>
        /// Only exposed shots are kept, so Date.Value is never null. They are grouped by exposure
        /// day (TruncateTime drops the time) and by the study creator's user name; a null name
        /// shows as Resources.Emergency. Rejected adds up rejection rows, so a shot rejected twice
        /// counts twice. Sent counts shots with any history where IsSent is true; a null IsSent
        /// counts as false. Example: two shots on one day by one user, for the same patient, one of
        /// them printed, give Patients 1, Exposured 2, Printed 1.
        /// </summary>
        public async Task<IEnumerable<TotalAnalysisReport>> GetShotsTotalAnalysis(DateTime? from, DateTime? to, IEnumerable<int> userIds)
        {
            using (var context = _database.GetDatabase())
            {
                var reportData = await context.Shots
                    .AsQueryable().FilterDates(from, to).FilterUsers(userIds).Where(s => s.ExposureDate != null)
                    .GroupBy(s => new
                    {
                        Date = DbFunctions.TruncateTime(s.ExposureDate),
                        User = s.Study.UserCreated.UserName
                    })
                    .Select(r => new TotalAnalysisReport
                    {
                        User = r.Key.User ?? Resources.Emergency,
                        Date = r.Key.Date.Value,
                        Patients = r.Select(s => s.Study.PatientID).Distinct().LongCount(),
                        Exposured = r.LongCount(),
                        Rejected = r.Sum(s => context.RejectedShots.LongCount(rs => rs.ShotId == s.ID)),
                        Deleted = r.LongCount(s => s.IsDeleted),
                        Sent = r.LongCount(s => s.SendingHistories.Any(h => h.IsSent ?? false)),
                        Printed = r.LongCount(s => s.PrintDate.HasValue)
                    }).OrderBy(r => new {r.Date, r.User}).ToListAsync();
                return reportData;
            }
        }

        /// <summary>
        /// The count runs in the database over the shots kept by FilterExposuredDates.
        /// </summary>
        public async Task<int> TotalExposures(DateTime? from, DateTime? to)
        {
            using (var context = _database.GetDatabase())
            {
                return await context.Shots.FilterExposuredDates(from, to).CountAsync();
            }
        }

		/// <summary>
		/// Hard delete: the row is removed and cannot be restored. Returns false when the shot is
		/// not found.
		/// </summary>
		public async Task<bool> Delete(int shotId)
		{
			using (var context = _database.GetDatabase())
			{
				var shot = await context.Shots.FindAsync(shotId);
				if (shot == null)
				{
					return false;
				}
				context.Shots.Remove(shot);
				await context.SaveChangesAsync();
				return true;
			}
		}

		/// <summary>
		/// An empty list returns before any context is opened. Ids with no shot are skipped.
		/// DateTime.Now is read once per shot, so the stored times can differ slightly.
		/// </summary>
		public async Task MarkAsPrinted(IEnumerable<int> shotsIds)
		{
			if (!shotsIds.Any())
			{
				return;
			}
			using var context = _database.GetDatabase();
			foreach (var shot in context.Shots.Where(s => shotsIds.Contains(s.ID)))
			{
				shot.PrintDate = DateTime.Now;
			}
			await context.SaveChangesAsync();
		}
	}
}
