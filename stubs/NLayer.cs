// Stand-in for the VallaLio.Seed.NLayer framework, which no registry serves.
using Microsoft.EntityFrameworkCore;

namespace VallaLio.Seed.NLayer.Data
{
    public interface IDataContext
    {
        DbSet<T> Set<T>() where T : class;

        int SaveChanges();
    }

    public record SortInfo(string Field, bool Descending = false);

    public class FilterInfo : Dictionary<string, object>;

    public static class QueryExtensions
    {
        public static IEnumerable<T> Query<T>(this IEnumerable<T> items, int pageIndex, int pageSize,
            ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            object Value(T item, string name) => typeof(T).GetProperty(name).GetValue(item);
            var sorted = items.Where(i => (filterInfo ?? []).All(f => Equals(Value(i, f.Key), f.Value))).OrderBy(i => 0);
            foreach (var sort in sortInfo ?? [])
            {
                sorted = sort.Descending ? sorted.ThenByDescending(i => Value(i, sort.Field)) : sorted.ThenBy(i => Value(i, sort.Field));
            }
            return sorted.Skip(pageIndex * pageSize).Take(pageSize);
        }
    }
}

namespace VallaLio.Seed.NLayer.ExceptionHandling
{
    public class BusinessRulesException(string message) : Exception(message);
}
