/*
 * Backs a SharePoint administration page, derived from OperationsLandingPage, that shows one timer
 * job definition and lets an administrator run it, disable it, re-enable it or give it a new
 * schedule. The job is picked by the JobId query-string value. CurrentJob resolves that value
 * against the local farm and caches the SPJobDefinition, and redirects to RunJobsSharePoint.aspx
 * when the value is missing or unknown. Every button handler except Close goes through it. On
 * first load the page fills the title, web application, last run time and a schedule summary, then
 * shows one pair of buttons depending on whether the job is disabled. The schedule panels can be
 * edited only while the job is disabled: Disable unlocks them, and Edit turns the checked option
 * into an SPSchedule through GetScheduleJob, saves it, enables the job and locks the panels again.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.ApplicationPages;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.Administration;
using System.Globalization;

namespace Talnevan.Jobs.RunJobs.AdminPage
{
    /// <summary>
    /// Página que permite editar la configuración de un job.
    /// </summary>
    public class RunEditJobSharePoint : OperationsLandingPage
    {
        /// <summary>
        /// Guid.Empty until CurrentJob is first read; CurrentJob parses the query string again on
        /// every access and overwrites this field each time.
        /// </summary>
        Guid lIdJob = Guid.Empty;
        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public RunEditJobSharePoint()
        { }


        /// <summary>
        /// Permite obtener el Job desde parametros del la url.
        /// </summary>
        public SPJobDefinition CurrentJob
        {
            get
            {
                // new Guid throws FormatException for a JobId that is not a valid GUID string;
                // nothing here catches it, so the exception reaches the caller, where the button
                // handlers show it in the labels and Page_Load does not catch it.
                if (this.Page.Request.QueryString["JobId"] != null)
                {
                    lIdJob = new Guid(this.Page.Request.QueryString["JobId"]);
                }
                else
                {
                    // With no JobId the page sends the user back to the job list page.
                    SPUtility.Redirect("RunJobsSharePoint.aspx", SPRedirectFlags.CheckUrl, this.Context);
                }
                // The farm lookup happens only once per page instance; later reads return the
                // cached object, so the Title, IsDisabled and Schedule changes made through it
                // accumulate on one object until Update is called.
                if (mJobDefinition == null)
                {
                    // The as cast gives null when the id belongs to a farm object that is not a
                    // job definition, and that case is handled the same way as an unknown id.
                    mJobDefinition = SPFarm.Local.GetObject(lIdJob) as SPJobDefinition;
                    if (mJobDefinition == null)
                    {
                        SPUtility.Redirect("RunJobsSharePoint.aspx", SPRedirectFlags.CheckUrl, this.Context);
                    }
                }
                return mJobDefinition;
            }
        }

        /// <summary>
        /// Corre en el evento Load de la página RunEditJobsSharePoint.aspx
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Controls are filled from the job only on the first request; on postbacks they keep
            // what the user typed, so the handlers read the user's input rather than the stored
            // values.
            if (!IsPostBack)
            {
                this.txtJobTitle.Text = SPHttpUtility.NoEncode(this.CurrentJob.Title);
                this.SetScheduleOfJob(this.CurrentJob.Schedule);
                if (this.CurrentJob.WebApplication == null)
                {
                    this.lblWebApplication.Text = "N/A";
                }
                else
                {
                    this.lblWebApplication.Text = SPHttpUtility.NoEncode(this.CurrentJob.WebApplication.Name);
                }
                DateTime dateTime = this.CurrentJob.LastRunTime;
                // A LastRunTime equal to DateTime.MinValue counts as never run and is shown as
                // N/A; any other value is formatted in the current culture and HTML-encoded.
                if (DateTime.Compare(dateTime, DateTime.MinValue) != 0)
                {
                    this.lblLastRunTime.Text = SPHttpUtility.HtmlEncode(dateTime.ToString(CultureInfo.CurrentCulture));
                }
                else
                {
                    this.lblLastRunTime.Text = "N/A";
                }
                // An enabled job gets Run and Disable with the schedule panels locked; a disabled
                // job gets Edit and Enable with the panels open. The other two buttons keep the
                // Visible value set in the markup.
                if (!this.CurrentJob.IsDisabled)
                {
                    this.cmdRunJob.Visible = true;
                    this.cmdDisableJob.Visible = true;
                    DisabledPanlesConfigurations();
                }
                else
                {
                    this.cmdEditJob.Visible = true;
                    this.cmdEnableJob.Visible = true;
                    EnabledPanelsConfigurations();
                }
            }
        }

        #region propiedades

        /// <summary>
        /// These fields are bound by ID to the server controls in the page markup, and a control
        /// missing from the markup leaves its field null.
        /// </summary>
        protected HtmlForm form1;
        protected Button cmdRunJob;
        protected Button cmdDisableJob;
        protected Button cmdEditJob;
        protected Button cmdEnableJob;
        protected Label lblLastRunTime;
        protected Label lblWebApplication;
        protected TextBox txtJobTitle;
        /// <summary>
        /// Receives the HTML text built by SetScheduleOfJob, with bold captions and line breaks,
        /// and renders it as markup.
        /// </summary>
        protected Literal lblSchedule;
        protected Literal lblTitlSchedule;
        protected Panel pnlMinutes;
        protected RadioButton rdMinutes;
        protected InputFormTextBox txtMinutesScheduleInterval;
        protected Panel pnlHourly;
        protected RadioButton rdHourly;
        protected InputFormTextBox txtHourlyScheduleIntervalFrom;
        protected InputFormTextBox txtHourlyScheduleIntervalTo;
        protected Panel pnlDaily;
        protected RadioButton rdDaily;
        protected InputFormTextBox txtHourlyDayFrom;
        protected Panel pnlWeekly;
        protected RadioButton rdWeekly;
        protected DropDownList ddlDayOfWeek;
        protected InputFormTextBox txtHourlyWeeklyFrom;
        protected Panel pnlMonthly;
        protected RadioButton rdMonthly;
        protected DropDownList ddlDayOfMonth;
        protected InputFormTextBox txtHourlyMonthlyFrom;
        protected Label lblMessageDescription;
        protected Label lblMessageError;
        /// <summary>
        /// Cache behind CurrentJob; it is null until the first read in this request.
        /// </summary>
        private SPJobDefinition mJobDefinition;

        #endregion

        #region Métodos locales

        /// <summary>
        /// Makes all five schedule panels editable; called for a disabled job, after Disable, and
        /// after a failed Edit.
        /// </summary>
        private void EnabledPanelsConfigurations()
        {
            this.pnlDaily.Enabled = true;
            this.pnlHourly.Enabled = true;
            this.pnlMinutes.Enabled = true;
            this.pnlMonthly.Enabled = true;
            this.pnlWeekly.Enabled = true;

        }

        /// <summary>
        /// Locks all five schedule panels so the schedule of an enabled job cannot be changed from
        /// the page.
        /// </summary>
        private void DisabledPanlesConfigurations()
        {
            this.pnlDaily.Enabled = false;
            this.pnlHourly.Enabled = false;
            this.pnlMinutes.Enabled = false;
            this.pnlMonthly.Enabled = false;
            this.pnlWeekly.Enabled = false;
        }

        /// <summary>
        /// Método que permite mostrar la configuración asignada al job.
        /// </summary>
        /// <param name="pSchedule">Schedule Object</param>
        private void SetScheduleOfJob(SPSchedule pSchedule)
        {
            // The weekly and monthly types are tested before SPDailySchedule; testing daily first
            // would catch them.
            if (pSchedule is SPMinuteSchedule)
            {
                this.lblTitlSchedule.Text = "Minutes";
                // Example: a minute schedule with BeginSecond 1 and EndSecond 2 is shown as "Begin
                // Second: 1" and "End Second: 2" on two lines.
                this.lblSchedule.Text = "<b>Begin Second:</b> " + ((SPMinuteSchedule)pSchedule).BeginSecond.ToString() + "<br/>";
                this.lblSchedule.Text += "<b>End Second:</b> " + ((SPMinuteSchedule)pSchedule).EndSecond.ToString();
            }
            else if (pSchedule is SPHourlySchedule)
            {
                this.lblTitlSchedule.Text = "Hourly";
                this.lblSchedule.Text = "<b>Begin Minute:</b> " + ((SPHourlySchedule)pSchedule).BeginMinute.ToString() + "<br/>";
                this.lblSchedule.Text += "<b>End Minute:</b> " + ((SPHourlySchedule)pSchedule).EndMinute.ToString();
            }
            else if (pSchedule is SPWeeklySchedule)
            {
                this.lblTitlSchedule.Text = "Weekly";
                // BeginDayOfWeek is a DayOfWeek value, so ToString gives the English day name, for
                // example Tuesday.
                this.lblSchedule.Text = "<b>Begin Day:</b> " + ((SPWeeklySchedule)pSchedule).BeginDayOfWeek.ToString() + "<br/>";
                this.lblSchedule.Text += "<b>Begin Hour:</b> " + ((SPWeeklySchedule)pSchedule).BeginHour.ToString();
            }
            else if (pSchedule is SPMonthlySchedule)
            {
                this.lblTitlSchedule.Text = "Monthly";
                this.lblSchedule.Text = "<b>Begin Day</b> :" + ((SPMonthlySchedule)pSchedule).BeginDay.ToString() + "<br/>";
                this.lblSchedule.Text += "<b>Begin Hour:</b> " + ((SPMonthlySchedule)pSchedule).BeginHour.ToString();
            }
            else if (pSchedule is SPDailySchedule)
            {
                this.lblTitlSchedule.Text = "Daily";
                // Reached only by SPDailySchedule instances that did not match any of the branches
                // above.
                this.lblSchedule.Text = "<b>Begin Hour:</b> " + ((SPDailySchedule)pSchedule).BeginHour.ToString() + "<br/>";
                this.lblSchedule.Text += "<b>End Hour:</b> " + ((SPDailySchedule)pSchedule).EndHour.ToString();
            }
            else
            {
                // A null schedule also lands here, because the is tests return false for null;
                // lblTitlSchedule keeps whatever text it had before.
                this.lblSchedule.Text = "Not Schedule";
            }
        }

        /// <summary>
        /// Método que permite obtener la programación asignada al job deacuerdo a los controles seleccioanados.
        /// </summary>
        /// <returns>Schedule</returns>
        private SPSchedule GetScheduleJob()
        {
            // Stays null when validation fails or when no option is checked, and the caller treats
            // null as "do not save". A validation failure writes only to lblMessageError and
            // leaves lblMessageDescription as it was.
            SPSchedule schedule = null;
            try
            {
                if (this.rdMinutes.Checked)
                {
                    int interval = 0;
                    if (this.txtMinutesScheduleInterval.Text != string.Empty)
                    {
                        // Convert.ToInt32 throws FormatException for non-numeric text and
                        // OverflowException for numbers too large for an int; both go to the catch
                        // at the end of the method.
                        interval = Convert.ToInt32(this.txtMinutesScheduleInterval.Text);
                        // The number entered is the minute Interval; only 1 to 59 is accepted.
                        if (interval > 0 && interval <= 59)
                        {
                            SPMinuteSchedule minuteSchedule = new SPMinuteSchedule();
                            minuteSchedule.BeginSecond = 1;
                            // The run window is seconds 1 to 2 of each interval; for example, an
                            // entry of 15 gives Interval 15, BeginSecond 1 and EndSecond 2.
                            minuteSchedule.EndSecond = minuteSchedule.BeginSecond + 1;
                            minuteSchedule.Interval = interval;
                            schedule = minuteSchedule;                            
                        }
                        else
                        {
                            // Zero, negative numbers and values above 59 end here, and no schedule
                            // is built.
                            this.lblMessageError.Text = "The value must be between 1 and 59";
                        }
                    }
                    else
                    {
                        this.lblMessageError.Text = "The interval value is empty";
                    }
                }
                else if (this.rdHourly.Checked)
                {
                    if (this.txtHourlyScheduleIntervalFrom.Text != string.Empty)
                    {
                        int minuteFrom = Convert.ToInt32(this.txtHourlyScheduleIntervalFrom.Text);
                        int minuteTo = 0;
                        if (this.txtHourlyScheduleIntervalTo.Text != string.Empty)
                        {
                            // An empty To box leaves minuteTo at 0, which selects the default end
                            // minute below; a positive value is used exactly as entered.
                            minuteTo = Convert.ToInt32(this.txtHourlyScheduleIntervalTo.Text);
                        }
                        if (minuteFrom >= 1 && minuteFrom <= 59)
                        {
                            SPHourlySchedule hourlySchedule = new SPHourlySchedule();
                            hourlySchedule.BeginMinute = minuteFrom;
                            // When "To" is empty or 0 the window is one minute wide, ending at 59 at
                            // the latest.
                            if (minuteTo > 0)
                            {
                                hourlySchedule.EndMinute = minuteTo;
                            }
                            else
                            {
                                // Example: From 20 gives EndMinute 21; From 59 gives Math.Min(60,
                                // 59) = 59, so the begin minute and end minute are the same.
                                hourlySchedule.EndMinute = Math.Min(minuteFrom + 1, 59);
                            }
                            schedule = hourlySchedule;
                        }
                        else
                        {
                            this.lblMessageError.Text = "The value begin minute must be between 1 and 59";
                        }
                    }
                    else
                    {
                        this.lblMessageError.Text = "The begin minute value is emtpy!";
                    }
                }
                else if (this.rdDaily.Checked)
                {
                    if (this.txtHourlyDayFrom.Text != string.Empty)
                    {
                        int hourFrom = Convert.ToInt32(this.txtHourlyDayFrom.Text);
                        if (hourFrom >= 0 && hourFrom <= 23)
                        {
                            SPDailySchedule dailySchedule = new SPDailySchedule();
                            dailySchedule.BeginHour = hourFrom;
                            // The window is one hour long, and hour 23 wraps to EndHour 0.
                            // Example: 9 gives 9 to 10, and 23 gives 23 to 0.
                            if (hourFrom < 23)
                            {
                                dailySchedule.EndHour = dailySchedule.BeginHour + 1;
                            }
                            else
                            {
                                dailySchedule.EndHour = 0;
                            }
                            schedule = dailySchedule;
                        }
                        else
                        {
                            this.lblMessageError.Text = "The value Start Hour must be between 1 and 23";
                        }
                    }
                    else
                    {
                        this.lblMessageError.Text = "The Start Hour value is emtpy!";
                    }
                }
                else if (this.rdWeekly.Checked)
                {
                    if (this.txtHourlyWeeklyFrom.Text != string.Empty)
                    {
                        int hourFrom = Convert.ToInt32(this.txtHourlyWeeklyFrom.Text);
                        if (hourFrom >= 0 && hourFrom <= 23)
                        {
                            SPWeeklySchedule weeklySchedule = new SPWeeklySchedule();
                            // The day comes from the drop-down through GetDayOfWeek and the end
                            // day equals the begin day, so the window lies within one day each
                            // week; the hours follow the same one-hour rule as the daily case.
                            weeklySchedule.BeginDayOfWeek = GetDayOfWeek();
                            weeklySchedule.EndDayOfWeek = weeklySchedule.BeginDayOfWeek;
                            weeklySchedule.BeginHour = hourFrom;
                            if (hourFrom < 23)
                            {
                                weeklySchedule.EndHour = weeklySchedule.BeginHour + 1;
                            }
                            else
                            {
                                weeklySchedule.EndHour = 0;
                            }
                            schedule = weeklySchedule;
                        }
                        else
                        {
                            this.lblMessageError.Text = "The value Start Hour must be between 0 and 23";
                        }
                    }
                    else
                    {
                        this.lblMessageError.Text = "The Start Hour value is emtpy!";
                    }
                }
                else if (this.rdMonthly.Checked)
                {
                    if (this.txtHourlyMonthlyFrom.Text != string.Empty)
                    {
                        int hourFrom = Convert.ToInt32(this.txtHourlyMonthlyFrom.Text);
                        if (hourFrom >= 0 && hourFrom <= 23)
                        {
                            SPMonthlySchedule monthlyschedule = new SPMonthlySchedule();
                            // The drop-down value is parsed as the day of the month, and a
                            // non-numeric value throws into the catch below. The begin day and end
                            // day are the same, and the hours follow the one-hour rule.
                            monthlyschedule.BeginDay = Convert.ToInt32(this.ddlDayOfMonth.SelectedValue);
                            monthlyschedule.EndDay = monthlyschedule.BeginDay;
                            monthlyschedule.BeginHour = hourFrom;
                            if (hourFrom < 23)
                            {
                                monthlyschedule.EndHour = monthlyschedule.BeginHour + 1;
                            }
                            else
                            {
                                monthlyschedule.EndHour = 0;
                            }
                            schedule = monthlyschedule;
                        }
                        else
                        {
                            this.lblMessageError.Text = "The value Start Hour must be between 1 and 23";
                        }
                    }
                    else
                    {
                        this.lblMessageError.Text = "The Start Hour value is emtpy!";
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception puts its message and stack trace into the two labels and makes the
                // method return null, so the caller saves nothing.
                this.lblMessageDescription.Text = ex.Message;
                this.lblMessageError.Text = ex.StackTrace;
                schedule = null;
            }
            return schedule;
        }

        private DayOfWeek GetDayOfWeek()
        {
            // Monday is the result for any drop-down value other than "0" through "6".
            DayOfWeek dayOfWeek = DayOfWeek.Monday;

            // The values follow the .NET DayOfWeek numbering, where 0 is Sunday and 6 is Saturday.
            switch (this.ddlDayOfWeek.SelectedValue)
            {
                case "0":
                    dayOfWeek = DayOfWeek.Sunday;
                    break;
                case "1":
                    dayOfWeek = DayOfWeek.Monday;
                    break;
                case "2":
                    dayOfWeek = DayOfWeek.Tuesday;
                    break;
                case "3":
                    dayOfWeek = DayOfWeek.Wednesday;
                    break;
                case "4":
                    dayOfWeek = DayOfWeek.Thursday;
                    break;
                case "5":
                    dayOfWeek = DayOfWeek.Friday;
                    break;
                case "6":
                    dayOfWeek = DayOfWeek.Saturday;
                    break;
            }

            return dayOfWeek;
        }
        #endregion

        #region eventos

        protected void cmdEnableJob_Click(object sender, EventArgs e)
        {
            try
            {

                // Enables the job again with its stored schedule and the title from the text box;
                // the schedule panels are not read, so schedule changes typed on the page are not
                // saved.
                this.CurrentJob.IsDisabled = false;
                this.CurrentJob.Title = this.txtJobTitle.Text;
                // Update writes the changes to the farm configuration; the layout switches to the
                // enabled state only if Update succeeds, because an exception skips the lines
                // below.
                this.CurrentJob.Update();
                this.txtJobTitle.Enabled = false;
                this.cmdEnableJob.Visible = false;
                this.cmdEditJob.Visible = false;
                DisabledPanlesConfigurations();
                this.cmdDisableJob.Visible = true;
                this.cmdRunJob.Visible = true;
            }
            catch (Exception exc)
            {
                this.lblMessageDescription.Text = exc.Message;
                this.lblMessageError.Text = exc.StackTrace;
            }
        }

        protected void cmdDisableJob_Click(object sender, EventArgs e)
        {
            try
            {
                // The controls switch to the disabled layout before Update runs, so if Update
                // throws they stay in that layout while the labels show the error.
                this.cmdEnableJob.Visible = true;
                this.cmdEditJob.Visible = true;
                EnabledPanelsConfigurations();
                // Preselects the Daily option so GetScheduleJob has a branch to follow when Edit
                // is pressed.
                this.rdDaily.Checked = true;
                this.cmdDisableJob.Visible = false;
                this.cmdRunJob.Visible = false;
                this.txtJobTitle.Enabled = true;
                this.CurrentJob.Title = this.txtJobTitle.Text;
                this.CurrentJob.IsDisabled = true;
                this.CurrentJob.Update();
                // Reads the schedule back from the saved job to refresh the summary.
                this.SetScheduleOfJob(this.CurrentJob.Schedule);
            }
            catch (Exception exc)
            {
                this.lblMessageDescription.Text = exc.Message;
                this.lblMessageError.Text = exc.StackTrace;
            }
        }

        protected void cmdEditJob_Click(object sender, EventArgs e)
        {
            try
            {
                // When GetScheduleJob returns null it has already written the reason to
                // lblMessageError; returning early leaves the job unsaved and still disabled.
                SPSchedule schedule = this.GetScheduleJob();
                if (schedule != null)
                {
                    this.CurrentJob.Schedule = schedule;
                }
                else
                {
                    return;
                }
                // Saving a schedule also enables the job, so Edit reschedules and re-enables it
                // with a single Update.
                this.CurrentJob.IsDisabled = false;
                this.CurrentJob.Title = this.txtJobTitle.Text;
                this.CurrentJob.Update();
                this.txtJobTitle.Enabled = false;
                this.cmdEnableJob.Visible = false;
                this.cmdEditJob.Visible = false;
                DisabledPanlesConfigurations();
                this.cmdDisableJob.Visible = true;
                this.cmdRunJob.Visible = true;
                this.SetScheduleOfJob(this.CurrentJob.Schedule);
            }
            catch (Exception exc)
            {
                this.lblMessageDescription.Text = exc.Message;
                this.lblMessageError.Text = exc.StackTrace;
                // Keeps the panels editable after a failure so the user can correct the values and
                // try again.
                EnabledPanelsConfigurations();
            }
        }

        protected void cmdRunJob_Click(object sender, EventArgs e)
        {
            try
            {
                // Execute runs the job body directly in this web request, passing the job's own Id
                // as the target instance id, rather than going through the timer service. The
                // redirect to the list happens only if Execute returns without throwing.
                this.CurrentJob.Execute(this.CurrentJob.Id);
                SPUtility.Redirect("RunJobsSharePoint.aspx", SPRedirectFlags.CheckUrl, this.Context);
            }
            catch (Exception exc)
            {
                this.lblMessageDescription.Text = exc.Message;
                this.lblMessageError.Text = exc.StackTrace;
            }
        }

        protected void cmdCloseJob_Click(object sender, EventArgs e)
        {
            // Goes back to the job list and saves nothing typed on this page.
            SPUtility.Redirect("RunJobsSharePoint.aspx", SPRedirectFlags.CheckUrl, this.Context);
        }
        #endregion
    }
}
