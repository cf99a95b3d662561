/*
 * xUnit tests drive the survey application service through surveys, answers and consumers,
 * checking saved values, paging, sorting and not-found results.
 */
#:package xunit.v3@3.2.2
#:project ../src/Survey.csproj
#:property PublishAot=false
using VallaLio.Business.Survey.Service.SurveyContext;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.ExceptionHandling;
using Xunit;

public class SurveyApplicationServiceTests
{
    private readonly SurveyApplicationService service = new();

    [Fact]
    public void Surveys()
    {
        var name = $"{Guid.NewGuid()}";
        var survey = service.AddSurvey(new(0, "", true));
        service.AddSurvey(new(0, name));
        // Renaming the first survey gives both surveys the fresh GUID name, so the name filter
        // below matches exactly these two.
        service.UpdateSurvey(survey with { Name = name });
        Assert.Equal("Survey not found.", Assert.Throws<BusinessRulesException>(() => service.UpdateSurvey(new(0, ""))).Message);
        Assert.True(service.ActivateSurvey(survey) && !service.ActivateSurvey(survey));
        Assert.Equal(new(survey.Id, name, true), service.GetSurvey(survey.Id));
        Assert.Null(service.GetSurvey(0));
        FilterInfo named = new() { ["Name"] = name };
        Assert.Equal(2, service.CountSurvey(named));
        // Ascending IsActive puts the inactive second survey first, and page 0 of size 1 keeps
        // only that one.
        Assert.False(service.QuerySurvey(0, 1, [new SortInfo("IsActive")], named).Single().IsActive);
        Assert.True(service.DeactivateSurvey(survey) && !service.DeactivateSurvey(new(0, "")));
    }

    [Fact]
    public void Answers()
    {
        var surveyId = service.AddSurvey(new(0, "")).Id;
        var first = service.AnswerSurvey(new(0, surveyId, "yes"));
        service.AnswerSurvey(new(0, surveyId, "no"));
        Assert.Equal(first, new SurveyApplicationService().GetSurveyResponse(first.Id));
        Assert.Null(service.GetSurveyResponse(0));
        // The filter keeps the two answers, descending Id puts "no" first, and page 1 of size 1
        // skips it, leaving first.
        Assert.Equal([first], service.QuerySurveyResponse(1, 1, [new SortInfo("Id", true)], new() { ["SurveyId"] = surveyId }));
    }

    [Fact]
    public void Consumers()
    {
        // DistinctBy on Id would drop a row if the saved consumers shared an id, so this also
        // checks that each one got its own id.
        Assert.Equal(["ana", "ben"], service.AddListSurveyConsumer([new(0, 1, "ana"), new(0, 1, "ben")])
            .DistinctBy(c => c.Id).Select(c => c.UserId));
    }
}
