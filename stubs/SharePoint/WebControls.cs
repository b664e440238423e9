// Stand-in for SharePoint's web controls (Microsoft.SharePoint.WebControls), page bases
// (Microsoft.SharePoint.ApplicationPages) and web part base (Microsoft.SharePoint.WebPartPages),
// built on System.Web's own controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint.WebControls
{
    public enum SPControlMode { Invalid = 0, Display = 1, Edit = 2, New = 3 }

    public class SPGridView : GridView { }

    public class SPTreeView : TreeView { }

    public class EncodedLiteral : Literal
    {
        protected override void Render(HtmlTextWriter writer) { writer.Write(HttpUtility.HtmlEncode(Text)); }
    }

    public class InputFormTextBox : TextBox { }

    /// <summary>A menu showing its current text; its items are links (MenuItemTemplate children).</summary>
    [ParseChildren(false)]
    public class Menu : Control
    {
        public string Text { get; set; }

        /// <summary>
        /// The items render inline as plain links after the bold text, with no drop-down, whereas
        /// SharePoint's menu hides its items until the menu is opened.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<span class=\"ms-menu\"><b>" + HttpUtility.HtmlEncode(Text) + "</b> ");
            RenderChildren(writer);
            writer.Write("</span>");
        }
    }

    public class MenuItemTemplate : Control
    {
        public string Text { get; set; }
        public string ClientOnClickNavigateUrl { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<a href=\"" + HttpUtility.HtmlAttributeEncode(ClientOnClickNavigateUrl) + "\">" + HttpUtility.HtmlEncode(Text) + "</a> ");
        }
    }

    /// <summary>Picks one of the farm's services; the choice is the drop-down's selected item.</summary>
    public class ServiceSelector : DropDownList
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            AutoPostBack = true;
            foreach (SPService s in SPFarm.Local.Services) Items.Add(new ListItem(s.DisplayName, s.Id.ToString()));
        }
    }

    /// <summary>Picks one of the farm's web applications.</summary>
    public class WebApplicationSelector : DropDownList
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            AutoPostBack = true;
            foreach (SPWebApplication w in SPFarm.Local.WebApplications) Items.Add(new ListItem(w.Name, w.Id.ToString()));
        }
    }

    public static class ScriptLink
    {
        public static void RegisterScriptAfterUI(Page page, string name, bool localizable, bool defer)
        {
            // The localizable and defer arguments are ignored here; SharePoint looks up a
            // localizable script under a language folder of _layouts and loads a deferred script
            // after the page.
            page.ClientScript.RegisterClientScriptInclude(typeof(ScriptLink), name, "/_layouts/" + name);
        }
    }

    /// <summary>The ribbon: present only where a page's markup places one.</summary>
    public class SPRibbon : Control
    {
        public static SPRibbon GetCurrent(Page page)
        {
            return FindIn(page);
        }

        private static SPRibbon FindIn(Control c)
        {
            if (c is SPRibbon) return (SPRibbon)c;
            foreach (Control child in c.Controls)
            {
                SPRibbon r = FindIn(child);
                if (r != null) return r;
            }
            return null;
        }

        public bool CommandUIVisible { get; set; }
        /// <summary>
        /// These three do nothing in this stub, so tab and contextual group choices never change
        /// what renders; SharePoint's ribbon uses them to choose the tabs shown.
        /// </summary>
        public void MakeTabAvailable(string tabId) { }
        public void MakeContextualGroupInitiallyVisible(string contextualGroupId, string contextualGroupCommand) { }
        public void SetInitialTabId(string tabId, string tabCommand) { }

        /// <summary>The tab's commands (the ribbon's child markup), once the page made the ribbon visible.</summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (!CommandUIVisible) return;
            writer.Write("<div class=\"ms-ribbon\">");
            RenderChildren(writer);
            writer.Write("</div>");
        }
    }

    public interface IFieldEditor
    {
        bool DisplayAsNewSection { get; }
        void InitializeWithField(SPField field);
        void OnSaveChange(SPField field, bool isNewField);
    }

    /// <summary>A named control template of the hive's CONTROLTEMPLATES .ascx files.</summary>
    [ParseChildren(true)]
    public class RenderingTemplate : Control
    {
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(TemplateContainer))]
        public ITemplate Template { get; set; }
    }

    public class TemplateContainer : Control, INamingContainer { }

    /// <summary>The control of a field in an item form: builds its rendering template's controls and
    /// moves the value between the controls and the item.</summary>
    public abstract class BaseFieldControl : WebControl, IValidator
    {
        public string FieldName { get; set; }
        public SPControlMode ControlMode { get; set; }
        public SPListItem ListItem { get; set; }
        public SPList List { get; set; }
        public bool IsValid { get; set; } = true;
        public string ErrorMessage { get; set; }
        public TemplateContainer TemplateContainer { get; private set; }

        private SPField mField;
        public SPField Field
        {
            get { return mField ?? (List != null && FieldName != null ? (mField = List.Fields[FieldName]) : null); }
            set { mField = value; }
        }

        private object mItemFieldValue;
        private bool mItemFieldValueSet;
        public object ItemFieldValue
        {
            get { return mItemFieldValueSet || ListItem == null ? mItemFieldValue : ListItem[FieldName]; }
            set { mItemFieldValue = value; mItemFieldValueSet = true; if (ListItem != null) ListItem[FieldName] = value; }
        }

        protected virtual string DefaultTemplateName { get { return null; } }

        public virtual object Value { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EnsureChildControls();
            if (!Page.IsPostBack && ControlMode == SPControlMode.Edit) Value = ItemFieldValue;
        }

        /// <summary>Instantiates the template named by DefaultTemplateName in the CONTROLTEMPLATES files.</summary>
        protected override void CreateChildControls()
        {
            if (ControlMode == SPControlMode.Display) return;
            RenderingTemplate template = FindTemplate(Page, DefaultTemplateName);
            if (template == null) return;
            TemplateContainer = new TemplateContainer();
            template.Template.InstantiateIn(TemplateContainer);
            Controls.Add(TemplateContainer);
        }

        /// <summary>The .ascx file of each rendering template, found once by loading every file.</summary>
        private static readonly Dictionary<string, string> sTemplateFiles = new Dictionary<string, string>();

        private static RenderingTemplate FindTemplate(Page pPage, string pName)
        {
            if (pName == null) return null;
            string file;
            lock (sTemplateFiles)
            {
                if (sTemplateFiles.Count == 0)
                {
                    string folder = HttpContext.Current.Server.MapPath("/_controltemplates");
                    if (Directory.Exists(folder))
                        foreach (string path in Directory.GetFiles(folder, "*.ascx").Select(f => "/_controltemplates/" + Path.GetFileName(f)))
                            foreach (RenderingTemplate t in pPage.LoadControl(path).Controls.OfType<RenderingTemplate>())
                                if (!sTemplateFiles.ContainsKey(t.ID)) sTemplateFiles[t.ID] = path;
                }
                if (!sTemplateFiles.TryGetValue(pName, out file)) return null;
            }
            return pPage.LoadControl(file).Controls.OfType<RenderingTemplate>().First(t => t.ID == pName);
        }

        public virtual void UpdateFieldValueInItem()
        {
            ItemFieldValue = Value;
        }

        /// <summary>A field control's own checks (its template's validators, an override) decide.</summary>
        public virtual void Validate()
        {
            // Every value passes here, while SharePoint's base check also fails a required field
            // left empty.
            IsValid = true;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.Validators.Add(this);
        }

        protected override void Render(HtmlTextWriter output)
        {
            if (ControlMode == SPControlMode.Display) RenderFieldForDisplay(output);
            else
            {
                RenderChildren(output);
                if (!IsValid) output.Write("<span class=\"ms-formvalidation\">" + HttpUtility.HtmlEncode(ErrorMessage) + "</span>");
            }
        }

        protected virtual void RenderFieldForDisplay(HtmlTextWriter output)
        {
            output.Write(HttpUtility.HtmlEncode(Convert.ToString(ItemFieldValue)));
        }
    }

    /// <summary>A page base for the site's application pages.</summary>
    public class LayoutsPageBase : Page { }

    /// <summary>Shows a wait message while a long task runs, then sends the browser on.</summary>
    public class SPLongOperation : IDisposable
    {
        private Page mPage;

        public SPLongOperation(Page page) { mPage = page; }

        public string LeadingHTML { get; set; }
        public string TrailingHTML { get; set; }

        public void Begin()
        {
            HttpResponse r = mPage.Response;
            r.Write("<html><body><p>" + LeadingHTML + "</p><p>" + TrailingHTML + "</p>");
            r.Flush();
        }

        public void End(string strRedirectPage)
        {
            HttpResponse r = mPage.Response;
            r.Write("<script type=\"text/javascript\">window.location.href='" + HttpUtility.JavaScriptStringEncode(strRedirectPage) + "';</script></body></html>");
            r.End();
        }

        public void Dispose() { }
    }
}

namespace Microsoft.SharePoint.ApplicationPages
{
    using Microsoft.SharePoint.WebControls;

    /// <summary>Base of the Central Administration pages: only farm administrators reach them.</summary>
    public class GlobalAdminPageBase : LayoutsPageBase
    {
        protected override void OnPreInit(EventArgs e)
        {
            if (!SPFarm.Local.CurrentUserIsAdministrator()) throw new HttpException(403, "Access denied.");
            base.OnPreInit(e);
        }
    }

    public class WebAdminPageBase : LayoutsPageBase { }

    public class OperationsLandingPage : GlobalAdminPageBase { }

    public class ApplicationsManagementPage : GlobalAdminPageBase { }
}

namespace Microsoft.SharePoint.ApplicationPages.Administration
{
    public enum JobSelectionMode { All = 0, Service = 1, WebApplication = 2 }

    /// <summary>The farm's timer job definitions for a grid: all, those of the service chosen in the
    /// page's ServiceSelector, or those of the web application chosen in its WebApplicationSelector.</summary>
    public class AdministrationDataSourceControl : ObjectDataSource
    {
        public AdministrationDataSourceControl()
        {
            ObjectCreating += (s, e) => e.ObjectInstance = this;
            TypeName = typeof(AdministrationDataSourceControl).AssemblyQualifiedName;
            SelectMethod = "GetJobDefinitions";
        }

        public IEnumerable GetJobDefinitions()
        {
            string view = Page.Request.QueryString["View"];
            IEnumerable<SPJobDefinition> jobs = SPFarm.Local.JobDefinitions;
            Func<string, string> chosen = id =>
            {
                ListControl selector = Page.FindControl(id) as ListControl;
                return selector == null ? null : selector.SelectedValue;
            };
            if (string.Equals(view, "Service", StringComparison.OrdinalIgnoreCase))
            {
                string id = chosen("ServiceSelector");
                jobs = jobs.Where(j => j.Service != null && j.Service.Id.ToString() == id);
            }
            else if (string.Equals(view, "WebApplication", StringComparison.OrdinalIgnoreCase))
            {
                string id = chosen("WebApplicationSelector");
                jobs = jobs.Where(j => j.WebApplication != null && j.WebApplication.Id.ToString() == id);
            }
            return jobs.Select(j => new
            {
                j.Id,
                j.Title,
                EditUrl = "RunEditJobSharePoint.aspx?JobId=" + j.Id,
                WebApplicationName = j.WebApplication == null ? "N/A" : j.WebApplication.Name,
                ServiceName = j.Service == null ? "N/A" : j.Service.DisplayName,
                Schedule = j.Schedule == null ? "None" : j.Schedule.GetType().Name.Replace("SP", string.Empty).Replace("Schedule", string.Empty),
                LastRunTime = j.LastRunTime == DateTime.MinValue ? "N/A" : j.LastRunTime.ToString(),
                j.IsDisabled
            }).ToList();
        }
    }
}

namespace Microsoft.SharePoint.WebPartPages
{
    /// <summary>Web part base: a Panel, since Mono's System.Web web parts do not render (DESIGN.md).</summary>
    public class WebPart : Panel
    {
        public System.Web.UI.WebControls.WebParts.WebPartExportMode ExportMode { get; set; }
    }
}

namespace Microsoft.SharePoint.Portal.Search.Admin.Pages
{
    /// <summary>Base of the search administration pages.</summary>
    public class SearchAdminPageBase : Microsoft.SharePoint.ApplicationPages.GlobalAdminPageBase { }
}

namespace Microsoft.SharePoint.Portal.Search.Admin
{
    /// <summary>Marks the search administration namespace (the pages live in .Pages).</summary>
    public static class SearchAdminNamespace { }
}

namespace Microsoft.SharePoint.Security
{
    /// <summary>Code access permission of the SharePoint object model: the parts import only its namespace.</summary>
    public sealed class SharePointPermissionAttribute : System.Attribute { }
}

namespace Microsoft.SharePoint.Workflow
{
    /// <summary>
    /// Only SharePoint's first five workflow states are here; later ones, such as Suspended or
    /// Terminated, are absent.
    /// </summary>
    public enum SPWorkflowState { None = 0, Locked = 1, Running = 2, Completed = 4, Cancelled = 8 }
}

namespace Microsoft.SharePoint.Search.Administration
{
    public enum SearchServiceInstanceStatus { Online = 0, Offline = 1 }
}
