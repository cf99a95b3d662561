/*
 * Adds a survey named by the first argument, then prints it read back by its id.
 */
#:project src/Survey.csproj
#:property PublishAot=false
using VallaLio.Business.Survey.Service.SurveyContext;

var service = new SurveyApplicationService();
Console.WriteLine(service.GetSurvey(service.AddSurvey(new(0, args[0])).Id));
