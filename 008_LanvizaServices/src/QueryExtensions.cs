/*
 * Shot query filters that only add Where clauses to an IQueryable, so they can be chained and are
 * run by the query provider. They narrow shots by the user who created the study, or by exposure
 * or creation date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanviza.Database.Extensions;
using Lanviza.Database.Model;

namespace Lanviza.Services
{
    public static class QueryExtensions
    {
        public static IQueryable<Shot> FilterUsers(this IQueryable<Shot> query, IEnumerable<int> userIds)
        {
            // A null list applies no user filter, and an empty list matches nothing. The id 0
            // stands for "no creating user", so {0} keeps only such studies and {0, 5} also keeps
            // user 5's.
            if (userIds == null)
                return query;

            if (!userIds.Any())
                return query.Where(s => false);

            if (userIds.Count() == 1 && userIds.First() == 0)
                return query.Where(s => !s.Study.UserCreatedID.HasValue);

            if (userIds.Contains(0))
                return query.Where(s => !s.Study.UserCreatedID.HasValue ||
                    userIds.Contains(s.Study.UserCreatedID.Value));

            return query.Where(s => userIds.Contains(s.Study.UserCreatedID.Value));
        }

        public static IQueryable<Shot> FilterDates(
            this IQueryable<Shot> query,
            DateTime? from,
            DateTime? to)
        {
            // Shots with no exposure date fall back to their creation date. Both bounds are
            // inclusive.
            if (from.HasValue)
                query = query.Where(s => (s.ExposureDate ?? s.CreatedDate) >= from.Value);

            if (to.HasValue)
                query = query.Where(s => (s.ExposureDate ?? s.CreatedDate) <= to.Value);

            return query;
        }

        public static IQueryable<Shot> FilterExposuredDates(
            this IQueryable<Shot> query,
            DateTime? from,
            DateTime? to)
        {
            // Unlike FilterDates, this drops shots with no exposure date even when no bounds are
            // given.
            query = query.Where(s => s.ExposureDate != null);
            if (from.HasValue)
                query = query.Where(s => s.ExposureDate >= from.Value);

            if (to.HasValue)
                query = query.Where(s => s.ExposureDate <= to.Value);

            return query;
        }
    }
}
