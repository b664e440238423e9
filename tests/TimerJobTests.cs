/*
 * Drives the timer job list and edit pages over HTTP through WebSite, as a browser would, then
 * checks both the returned HTML and the farm file the site writes back. Each test builds its own
 * WebSite, which rewrites the farm file first, so every test starts from the same farm content.
 * Job cuts one job's element out of the farm text, so attribute checks cannot match a different
 * job. Posts send back the HTML of an earlier response, so hidden fields and current selections go
 * with the form.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Talnevan.Tests
{
    /// <summary>016's timer job pages over HTTP.</summary>
    public class TimerJobTests
    {
        /// <summary>
        /// The job list page; which jobs it shows is chosen by the View query string.
        /// </summary>
        private const string List = "/_admin/Talnevan.Jobs/RunJobsSharePoint.aspx";
        /// <summary>
        /// Id of the job linked as Immediate Alerts on the list page.
        /// </summary>
        private const string Alerts = "5b8e1b2a-5d6c-4f0e-9a1b-2c3d4e5f6205";
        /// <summary>
        /// Id of the job whose title the second test changes and whose schedule the third test
        /// rewrites; it has never run and starts disabled.
        /// </summary>
        private const string Usage = "5b8e1b2a-5d6c-4f0e-9a1b-2c3d4e5f6204";
        /// <summary>
        /// The edit page; the job id is appended.
        /// </summary>
        private const string Edit = "/_admin/Talnevan.Jobs/RunEditJobSharePoint.aspx?JobId=";

        private static string Job(WebSite pSite, string pId)
        {
            // Singleline lets .*? cross line breaks, and the lazy match stops at the first closing
            // tag, so only the element of the job with that id is returned.
            return Regex.Match(pSite.FarmText, "<Job id=\"" + pId + "\".*?</Job>", RegexOptions.Singleline).Value;
        }

        [Fact]
        public void TheListShowsTheJobsOfTheChosenView()
        {
            var site = new WebSite();
            // With no View given, the page lists all jobs and shows no service selector.
            string all = site.Get(List);
            Assert.Contains("<a href=\"RunEditJobSharePoint.aspx?JobId=" + Alerts + "\">Immediate Alerts</a>", all);
            Assert.Contains(">Prepare query suggestions</a>", all);
            Assert.DoesNotContain("ServiceSelector", all);

            // The Service view keeps service jobs only, so the alerts job drops out.
            string service = site.Get(List + "?View=Service");
            Assert.Contains("<b>Service</b>", service);
            Assert.Contains(">Prepare query suggestions</a>", service);
            Assert.DoesNotContain(">Immediate Alerts</a>", service);
            // Posting the selector together with __EVENTTARGET set to its name imitates the
            // postback that a selection change causes; the list then holds only the chosen
            // service's jobs.
            string fast = site.Post(List + "?View=Service", service, new Dictionary<string, string> { { "ServiceSelector", "5b8e1b2a-5d6c-4f0e-9a1b-2c3d4e5f6003" }, { "__EVENTTARGET", "ServiceSelector" } });
            Assert.DoesNotContain(">Prepare query suggestions</a>", fast);

            // The WebApplication view shows its own selector and only jobs bound to a web
            // application.
            string apps = site.Get(List + "?View=WebApplication");
            Assert.Contains("WebApplicationSelector", apps);
            Assert.Contains(">Usage Analysis</a>", apps);
            Assert.DoesNotContain(">Prepare query suggestions</a>", apps);

            // A view name the page does not know renders no job grid at all.
            Assert.DoesNotContain("JobDefinitionsGrid", site.Get(List + "?View=Nada"));
        }

        [Fact]
        public void AnEnabledJobRunsAndIsDisabledThenEditedAndEnabled()
        {
            var site = new WebSite();
            // The alerts job starts enabled, so the page offers Run Now and no Enable button.
            string html = site.Get(Edit + Alerts);
            Assert.Contains("<b>Begin Minute:</b> 5<br/><b>End Minute:</b> 10", html);
            Assert.Contains("id=\"lblWebApplication\">SharePoint - 80</span>", html);
            Assert.Contains("value=\"Run Now\"", html);
            Assert.DoesNotContain("value=\"Enable\"", html);

            // Run Now redirects to the list, and LastUrl shows where the redirect landed.
            site.Post(Edit + Alerts, html, new Dictionary<string, string> { { "cmdRunJob", "Run Now" } });
            Assert.EndsWith("RunJobsSharePoint.aspx", site.LastUrl);
            Assert.DoesNotContain("2026-12-13T23:05:00", Job(site, Alerts));

            // A fresh GET supplies the current form state for the Disable post; the returned page
            // then offers Enable.
            html = site.Post(Edit + Alerts, site.Get(Edit + Alerts), new Dictionary<string, string> { { "cmdDisableJob", "Disable" } });
            Assert.Contains("disabled=\"true\"", Job(site, Alerts));
            Assert.Contains("value=\"Enable\"", html);
            Assert.Contains("id=\"rdDaily\" type=\"radio\" name=\"JobSchedule\" value=\"rdDaily\" checked=\"checked\"", html);

            // Saving a daily schedule from hour 7 rewrites the job's Schedule element and also
            // sets disabled to false, so an edit re-enables a disabled job.
            html = site.Post(Edit + Alerts, html, new Dictionary<string, string> { { "JobSchedule", "rdDaily" }, { "txtHourlyDayFrom", "7" }, { "cmdEditJob", "Edit" } });
            Assert.Contains("<Schedule type=\"SPDailySchedule\"", Job(site, Alerts));
            Assert.Contains("BeginHour=\"7\"", Job(site, Alerts));
            Assert.Contains("disabled=\"false\"", Job(site, Alerts));

            html = site.Get(Edit + Usage);
            Assert.Contains("id=\"lblLastRunTime\">N/A</span>", html);
            // The changed title goes with Enable, and both end up in the farm.
            site.Post(Edit + Usage, html, new Dictionary<string, string> { { "txtJobTitle", "Usage Analysis (nuevo)" }, { "cmdEnableJob", "Enable" } });
            Assert.Contains("title=\"Usage Analysis (nuevo)\" disabled=\"false\"", Job(site, Usage));

            // Close leaves the edit page for the list even when posted with stale form state.
            site.Post(Edit + Usage, html, new Dictionary<string, string> { { "cmdCloseJob", "Close" } });
            Assert.EndsWith("RunJobsSharePoint.aspx", site.LastUrl);
            site.Get(Edit + "00000000-0000-0000-0000-000000000000");
            Assert.EndsWith("RunJobsSharePoint.aspx", site.LastUrl);
        }

        [Fact]
        public void EachScheduleKindIsBuiltOrRefusedWithItsMessage()
        {
            var site = new WebSite();
            string html = site.Get(Edit + Usage);
            // Adds the Edit button to each field set and always posts the HTML of the first GET,
            // so every attempt starts from the same form rather than from the previous response.
            System.Func<Dictionary<string, string>, string> edit = f => { f["cmdEditJob"] = "Edit"; return site.Post(Edit + Usage, html, f); };

            Assert.Contains("The interval value is empty", edit(new Dictionary<string, string> { { "JobSchedule", "rdMinutes" } }));
            Assert.Contains("The value must be between 1 and 59", edit(new Dictionary<string, string> { { "JobSchedule", "rdMinutes" }, { "txtMinutesScheduleInterval", "60" } }));
            Assert.Contains("Input string was not in a correct format", edit(new Dictionary<string, string> { { "JobSchedule", "rdMinutes" }, { "txtMinutesScheduleInterval", "x" } }));
            Assert.Contains("The begin minute value is emtpy!", edit(new Dictionary<string, string> { { "JobSchedule", "rdHourly" } }));
            Assert.Contains("The value Start Hour must be between 1 and 23", edit(new Dictionary<string, string> { { "JobSchedule", "rdDaily" }, { "txtHourlyDayFrom", "24" } }));
            // None of the refused edits was saved, so the job is still disabled.
            Assert.Contains("disabled=\"true\"", Job(site, Usage));

            edit(new Dictionary<string, string> { { "JobSchedule", "rdMinutes" }, { "txtMinutesScheduleInterval", "20" } });
            // Only an interval of 20 was posted; BeginSecond 1 and EndSecond 2 are written by the
            // page.
            Assert.Contains("<Schedule type=\"SPMinuteSchedule\" BeginSecond=\"1\" EndSecond=\"2\" Interval=\"20\" />", Job(site, Usage));
            edit(new Dictionary<string, string> { { "JobSchedule", "rdHourly" }, { "txtHourlyScheduleIntervalFrom", "10" }, { "txtHourlyScheduleIntervalTo", "20" } });
            Assert.Contains("<Schedule type=\"SPHourlySchedule\" BeginMinute=\"10\" EndMinute=\"20\" />", Job(site, Usage));
            // Day of week value 5 is stored as Friday.
            edit(new Dictionary<string, string> { { "JobSchedule", "rdWeekly" }, { "ddlDayOfWeek", "5" }, { "txtHourlyWeeklyFrom", "3" } });
            Assert.Contains("BeginDayOfWeek=\"Friday\"", Job(site, Usage));
            edit(new Dictionary<string, string> { { "JobSchedule", "rdMonthly" }, { "ddlDayOfMonth", "12" }, { "txtHourlyMonthlyFrom", "2" } });
            Assert.Contains("BeginDay=\"12\"", Job(site, Usage));
            // A fresh GET reads the saved monthly schedule back from the farm and shows its day
            // and hour.
            Assert.Contains("<b>Begin Day</b> :12<br/><b>Begin Hour:</b> 2", site.Get(Edit + Usage));
        }
    }
}
