using System.Collections.Generic;
using System.Net;
using System.Reflection;
using IXVEVO.SupportFramework.UI.ViewModel;
using Xunit;

namespace IXVEVO.SupportFramework.Tests
{
    public class FeedbackVMTests
    {
        public FeedbackVMTests()
        {
            TestEnvironment.Seed();
        }

        [Fact]
        public void AnswerEnablesSubmitAndTheQueryCarriesAnswerContextAndComments()
        {
            FeedbackVM feedback = new FeedbackVM();
            List<string> changed = new List<string>();
            feedback.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            Assert.False(feedback.IsSubmitEnabled);

            feedback.SelectNo = true;
            feedback.UserComments = "slow & noisy";
            string query = feedback.BuildQueryString();

            Assert.True(feedback.IsSubmitEnabled);
            // The order counts: IsSubmitEnabled is raised before SelectNo, and setting the
            // comments raises no second IsSubmitEnabled.
            Assert.Equal(new[] { "IsSubmitEnabled", "SelectNo", "UserComments" }, changed);
            Assert.StartsWith("&LP=&Hpsa=8.8.34.31&Pn=", query);
            Assert.Contains("&MainR=2&SubR=&Context=" + WebUtility.UrlEncode(Assembly.GetEntryAssembly().GetName().Name + "_"), query);
            // Comments are form-encoded, so a space becomes + and & becomes %26.
            Assert.EndsWith("&Comments=slow+%26+noisy", query);
        }
    }
}
