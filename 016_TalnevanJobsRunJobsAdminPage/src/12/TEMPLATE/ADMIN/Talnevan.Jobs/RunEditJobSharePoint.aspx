<%@ Page Language="C#" AutoEventWireup="true" Inherits="Talnevan.Jobs.RunJobs.AdminPage.RunEditJobSharePoint, Talnevan.Jobs.RunJobs.AdminPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Edit Timer Job</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Timer Job</h1>
        <table class="ms-propertysheet">
            <tr><td>Title:</td><td><asp:TextBox ID="txtJobTitle" runat="server" Columns="50" /></td></tr>
            <tr><td>Web application:</td><td><asp:Label ID="lblWebApplication" runat="server" /></td></tr>
            <tr><td>Last run time:</td><td><asp:Label ID="lblLastRunTime" runat="server" /></td></tr>
            <tr><td>Schedule (<asp:Literal ID="lblTitlSchedule" runat="server" />):</td><td><asp:Literal ID="lblSchedule" runat="server" /></td></tr>
        </table>
        <h3>Recurring Schedule</h3>
        <asp:Panel ID="pnlMinutes" runat="server">
            <asp:RadioButton ID="rdMinutes" runat="server" GroupName="JobSchedule" Text="Minutes" />
            Every <SharePoint:InputFormTextBox ID="txtMinutesScheduleInterval" runat="server" Columns="3" /> minutes
        </asp:Panel>
        <asp:Panel ID="pnlHourly" runat="server">
            <asp:RadioButton ID="rdHourly" runat="server" GroupName="JobSchedule" Text="Hourly" />
            Starting every hour between <SharePoint:InputFormTextBox ID="txtHourlyScheduleIntervalFrom" runat="server" Columns="3" />
            and <SharePoint:InputFormTextBox ID="txtHourlyScheduleIntervalTo" runat="server" Columns="3" /> minutes past the hour
        </asp:Panel>
        <asp:Panel ID="pnlDaily" runat="server">
            <asp:RadioButton ID="rdDaily" runat="server" GroupName="JobSchedule" Text="Daily" />
            Starting every day at <SharePoint:InputFormTextBox ID="txtHourlyDayFrom" runat="server" Columns="3" /> hours
        </asp:Panel>
        <asp:Panel ID="pnlWeekly" runat="server">
            <asp:RadioButton ID="rdWeekly" runat="server" GroupName="JobSchedule" Text="Weekly" />
            Starting every week on
            <asp:DropDownList ID="ddlDayOfWeek" runat="server">
                <asp:ListItem Value="0" Text="Sunday" /><asp:ListItem Value="1" Text="Monday" Selected="True" /><asp:ListItem Value="2" Text="Tuesday" />
                <asp:ListItem Value="3" Text="Wednesday" /><asp:ListItem Value="4" Text="Thursday" /><asp:ListItem Value="5" Text="Friday" /><asp:ListItem Value="6" Text="Saturday" />
            </asp:DropDownList>
            at <SharePoint:InputFormTextBox ID="txtHourlyWeeklyFrom" runat="server" Columns="3" /> hours
        </asp:Panel>
        <asp:Panel ID="pnlMonthly" runat="server">
            <asp:RadioButton ID="rdMonthly" runat="server" GroupName="JobSchedule" Text="Monthly" />
            Starting every month on day
            <asp:DropDownList ID="ddlDayOfMonth" runat="server">
                <asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>4</asp:ListItem><asp:ListItem>5</asp:ListItem>
                <asp:ListItem>6</asp:ListItem><asp:ListItem>7</asp:ListItem><asp:ListItem>8</asp:ListItem><asp:ListItem>9</asp:ListItem><asp:ListItem>10</asp:ListItem>
                <asp:ListItem>11</asp:ListItem><asp:ListItem>12</asp:ListItem><asp:ListItem>13</asp:ListItem><asp:ListItem>14</asp:ListItem><asp:ListItem>15</asp:ListItem>
                <asp:ListItem>16</asp:ListItem><asp:ListItem>17</asp:ListItem><asp:ListItem>18</asp:ListItem><asp:ListItem>19</asp:ListItem><asp:ListItem>20</asp:ListItem>
                <asp:ListItem>21</asp:ListItem><asp:ListItem>22</asp:ListItem><asp:ListItem>23</asp:ListItem><asp:ListItem>24</asp:ListItem><asp:ListItem>25</asp:ListItem>
                <asp:ListItem>26</asp:ListItem><asp:ListItem>27</asp:ListItem><asp:ListItem>28</asp:ListItem>
            </asp:DropDownList>
            at <SharePoint:InputFormTextBox ID="txtHourlyMonthlyFrom" runat="server" Columns="3" /> hours
        </asp:Panel>
        <p class="ms-error">
            <asp:Label ID="lblMessageDescription" runat="server" /><br />
            <asp:Label ID="lblMessageError" runat="server" />
        </p>
        <p>
            <asp:Button ID="cmdRunJob" runat="server" Text="Run Now" Visible="false" OnClick="cmdRunJob_Click" />
            <asp:Button ID="cmdDisableJob" runat="server" Text="Disable" Visible="false" OnClick="cmdDisableJob_Click" />
            <asp:Button ID="cmdEditJob" runat="server" Text="Edit" Visible="false" OnClick="cmdEditJob_Click" />
            <asp:Button ID="cmdEnableJob" runat="server" Text="Enable" Visible="false" OnClick="cmdEnableJob_Click" />
            <asp:Button ID="cmdCloseJob" runat="server" Text="Close" OnClick="cmdCloseJob_Click" />
        </p>
    </form>
</body>
</html>
