/*
 * Keeps surveys, their responses and survey-consumer links with EF Core in a SQLite file, through
 * domain services that see only IDataContext. Reads use Set<T>().Find or the in-memory Query
 * extension. Writes mark entities with Update or AddRange, then call SaveChanges, and some methods
 * return its changed-row count. Adapters copy entities into DTO records and pass null through.
 */
using Microsoft.EntityFrameworkCore;
using VallaLio.Business.Survey.Domain.SurveyResponseContext;
using VallaLio.Business.Survey.Service.SurveyConsumerContext;
using VallaLio.Business.Survey.Service.SurveyContext;
using VallaLio.Business.Survey.Service.SurveyResponseContext;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.ExceptionHandling;

namespace VallaLio.Business.Survey.Data.Context
{
    public class SurveyContext : DbContext, IDataContext
    {
        /// <summary>
        /// The relative path puts Survey.db in the working directory, shared by every context, and
        /// EnsureCreated builds the schema only when the database is missing.
        /// </summary>
        public SurveyContext() : base(new DbContextOptionsBuilder().UseSqlite("Data Source=Survey.db").Options)
        {
            this.Database.EnsureCreated();
        }

        public DbSet<Domain.SurveyContext.Survey> Surveys { get; set; }
        public DbSet<SurveyResponse> SurveyResponses { get; set; }
        public DbSet<SurveyConsumerDto> SurveyConsumers { get; set; }
    }
}

namespace VallaLio.Business.Survey.Domain.SurveyContext
{
    public class Survey
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }

    public class SurveyService(IDataContext context)
    {
        /// <summary>
        /// Only the name is taken, so the survey starts inactive, and its Id of 0 makes Update mark
        /// it as added so the database assigns the key.
        /// </summary>
        public Survey AddSurvey(SurveyDto surveyInfo) => this.Save(new Survey { Name = surveyInfo.Name });

        public Survey UpdateSurvey(SurveyDto surveyInfo)
        {
            var survey = this.GetSurvey(surveyInfo.Id) ?? throw new BusinessRulesException("Survey not found.");
            survey.Name = surveyInfo.Name;
            return this.Save(survey);
        }

        public bool ActivateSurvey(SurveyDto surveyInfo)
        {
            // A missing survey gets nothing set, and setting a value it already has is no change,
            // so SaveChanges returns 0 and the result is false; activating an inactive survey
            // gives true, doing it again gives false.
            this.GetSurvey(surveyInfo.Id)?.IsActive = true;
            return context.SaveChanges() > 0;
        }

        public bool DeactivateSurvey(SurveyDto surveyInfo)
        {
            this.GetSurvey(surveyInfo.Id)?.IsActive = false;
            return context.SaveChanges() > 0;
        }

        /// <summary>
        /// The extension takes IEnumerable, so the whole table is loaded and then filtered, sorted
        /// and paged in memory.
        /// </summary>
        public IEnumerable<Survey> QuerySurvey(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo) =>
            context.Set<Survey>().Query(pageIndex, pageSize, sortInfo, filterInfo);

        public Survey GetSurvey(int surveyId) => context.Set<Survey>().Find(surveyId);

        /// <summary>
        /// Page 0 of size int.MaxValue keeps every filtered survey; a null userId counts them all,
        /// otherwise only surveys with a consumer row for that user, with one query per survey.
        /// </summary>
        public int CountSurvey(FilterInfo filterInfo, string userId) => this.QuerySurvey(0, int.MaxValue, null, filterInfo).Count(
            s => userId == null || context.Set<SurveyConsumerDto>().Any(c => c.SurveyId == s.Id && c.UserId == userId));

        /// <summary>
        /// The incoming Id is replaced by 0 so the database generates one, which the returned DTO
        /// then carries.
        /// </summary>
        public SurveyResponseDto AnswerSurvey(SurveyResponseDto surveyResponse) => SurveyResponseAdapter.AdaptToSurveyResponseDto(
            this.Save(new SurveyResponse(0, surveyResponse.SurveyId, surveyResponse.Answers)));

        /// <summary>
        /// Update tracks an entity with a set key as modified and one with key 0 as added, so this
        /// one helper serves both inserts and updates.
        /// </summary>
        private T Save<T>(T entity) where T : class
        {
            context.Set<T>().Update(entity);
            context.SaveChanges();
            return entity;
        }
    }
}

namespace VallaLio.Business.Survey.Domain.SurveyResponseContext
{
    public record SurveyResponse(int Id, int SurveyId, string Answers);

    public class SurveyResponseService(IDataContext context)
    {
        public SurveyResponse GetSurveyResponse(int responseId) => context.Set<SurveyResponse>().Find(responseId);

        public IEnumerable<SurveyResponse> QuerySurveyResponse(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo,
            FilterInfo filterInfo) => context.Set<SurveyResponse>().Query(pageIndex, pageSize, sortInfo, filterInfo);
    }
}

namespace VallaLio.Business.Survey.Domain.SurveyConsumer
{
    public class SurveyConsumerService(IDataContext context)
    {
        public ICollection<SurveyConsumerDto> AddListSurveyConsumer(ICollection<SurveyConsumerDto> surveyConsumerDtoList)
        {
            context.Set<SurveyConsumerDto>().AddRange(surveyConsumerDtoList);
            context.SaveChanges();
            return surveyConsumerDtoList;
        }
    }
}

namespace VallaLio.Business.Survey.Service.SurveyContext
{
    public interface ISurveyApplicationService;

    public record SurveyDto(int Id, string Name, bool IsActive = false);

    public static class SurveyAdapter
    {
        public static SurveyDto AdaptToSurveyDto(Domain.SurveyContext.Survey survey) =>
            survey == null ? null : new(survey.Id, survey.Name, survey.IsActive);
    }
}

namespace VallaLio.Business.Survey.Service.SurveyResponseContext
{
    public record SurveyResponseDto(int Id, int SurveyId, string Answers);

    public static class SurveyResponseAdapter
    {
        public static SurveyResponseDto AdaptToSurveyResponseDto(SurveyResponse surveyResponse) =>
            surveyResponse == null ? null : new(surveyResponse.Id, surveyResponse.SurveyId, surveyResponse.Answers);
    }
}

namespace VallaLio.Business.Survey.Service.SurveyConsumerContext
{
    public record SurveyConsumerDto(int Id, int SurveyId, string UserId);
}
