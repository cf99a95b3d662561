/*
 * Exposes survey, survey-consumer and survey-response operations by creating a new domain service
 * for each call over one shared data context, and for several reads and writes turning the
 * returned entities into DTOs through the adapters. The context is created lazily on first use and
 * then reused by every later call on the same instance. AnswerSurvey, AddListSurveyConsumer and
 * the activate, deactivate and count calls return the service result unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Survey.Data.Context;
using VallaLio.Business.Survey.Domain.SurveyContext;
using VallaLio.Business.Survey.Domain.SurveyConsumer;
using VallaLio.Business.Survey.Domain.SurveyResponseContext;
using VallaLio.Business.Survey.Service.SurveyResponseContext;
using VallaLio.Business.Survey.Service.SurveyConsumerContext;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.ExceptionHandling;

namespace VallaLio.Business.Survey.Service.SurveyContext
{
    /// <summary>
    /// Servicio de Aplicación encargado de los procesos de gestión de cuestionarios.
    /// </summary>
    public class SurveyApplicationService : ISurveyApplicationService
    {
        /// <summary>
        /// When left null, GetContext fills this on first use; assigning it beforehand makes every
        /// service created here work against that context instead.
        /// </summary>
        public IDataContext SurveyCtx { get; set; }
        private IDataContext GetContext()
        {
            // The assignment inside the null-coalescing expression stores the new context back
            // into SurveyCtx, so later calls share it rather than each opening its own.
            return this.SurveyCtx ?? (this.SurveyCtx = new global::VallaLio.Business.Survey.Data.Context.SurveyContext());
        }

        public SurveyDto AddSurvey(SurveyDto surveyInfo)
        {
            return SurveyAdapter.AdaptToSurveyDto(new SurveyService(GetContext()).AddSurvey(surveyInfo));
        }

        public SurveyDto UpdateSurvey(SurveyDto surveyInfo)
        {
            try
            {
                return SurveyAdapter.AdaptToSurveyDto(new SurveyService(GetContext()).UpdateSurvey(surveyInfo));
            }
            catch (BusinessRulesException)
            {
                throw;
            }
        }

        public bool ActivateSurvey(SurveyDto surveyInfo)
        {
            return new SurveyService(GetContext()).ActivateSurvey(surveyInfo);
        }

        public bool DeactivateSurvey(SurveyDto surveyInfo)
        {
            return new SurveyService(GetContext()).DeactivateSurvey(surveyInfo);
        }

        public ICollection<SurveyDto> QuerySurvey(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo,
            FilterInfo filterInfo)
        {
            // Each entity in the requested page is adapted and gathered with ToList, so the caller
            // gets a filled list rather than a deferred query.
            return new SurveyService(GetContext()).QuerySurvey(pageIndex, pageSize, sortInfo, filterInfo).Select(
                r => SurveyAdapter.AdaptToSurveyDto(r)).ToList();
        }

        public SurveyDto GetSurvey(int surveyId)
        {
            return SurveyAdapter.AdaptToSurveyDto(new SurveyService(GetContext()).GetSurvey(surveyId));
        }

        /// <summary>
        /// userId defaults to null and is passed straight to the service along with the filter.
        /// </summary>
        public int CountSurvey(FilterInfo filterInfo, string userId=null)
        {
            return new SurveyService(GetContext()).CountSurvey(filterInfo, userId);
        }

        public SurveyResponseDto AnswerSurvey(SurveyResponseContext.SurveyResponseDto surveyResponse)
        {
            return new SurveyService(GetContext()).AnswerSurvey(surveyResponse);
        }

        public ICollection<SurveyConsumerDto> AddListSurveyConsumer(ICollection<SurveyConsumerDto> surveyConsumerDtoList)
        {
            return new SurveyConsumerService(GetContext()).AddListSurveyConsumer(surveyConsumerDtoList);
        }

        public SurveyResponseDto GetSurveyResponse(int responseId)
        {
            return SurveyResponseAdapter.AdaptToSurveyResponseDto(new SurveyResponseService(GetContext()).GetSurveyResponse(responseId));
        }

        public ICollection<SurveyResponseDto> QuerySurveyResponse(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            // Works like QuerySurvey but for responses, adapting each one through
            // SurveyResponseAdapter into a materialised list.
            return new SurveyResponseService(GetContext()).QuerySurveyResponse(pageIndex, pageSize, sortInfo, filterInfo).Select(
                r => SurveyResponseAdapter.AdaptToSurveyResponseDto(r)).ToList();
        }
    }
}
