#pragma warning disable 1591

namespace Talnevan.Configuration.DocLib.SP.Resources {
    
    
    /// <summary>
    ///   Classe di risorse fortemente tipizzata per la ricerca e l'utilizzo di stringhe localizzate e così via.
    /// </summary>
    // Questa classe è stata generata automaticamente dalla classe StronglyTypedResourceBuilder
    // tramite uno strumento quale ResGen o Visual Studio.
    // Per aggiungere o rimuovere un membro, modificare il file con estensione ResX ed eseguire di nuovo ResGen
    // con l'opzione /str oppure ricompliare il progetto VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class TalnevanConfigDocLib {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TalnevanConfigDocLib() {
        }
        
        /// <summary>
        ///   Restituisce l'istanza di ResourceManager nella cache utilizzata da questa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Talnevan.Configuration.DocLib.SP.Resources.TalnevanConfigDocLib", typeof(TalnevanConfigDocLib).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Esegue l'override della proprietà CurrentUICulture del thread corrente per tutte le
        ///   ricerche di risorse eseguite utilizzando questa classe di risorse fortemente tipizzata.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AddAction {
            get {
                return ResourceManager.GetString("AddAction", resourceCulture);
            }
        }
        
        internal static string btnCancel {
            get {
                return ResourceManager.GetString("btnCancel", resourceCulture);
            }
        }
        
        internal static string chkDraftVersion_Text {
            get {
                return ResourceManager.GetString("chkDraftVersion_Text", resourceCulture);
            }
        }
        
        internal static string chkMajorVersion_Text {
            get {
                return ResourceManager.GetString("chkMajorVersion_Text", resourceCulture);
            }
        }
        
        internal static string ConfPage_CmbLstOption1 {
            get {
                return ResourceManager.GetString("ConfPage_CmbLstOption1", resourceCulture);
            }
        }
        
        internal static string ConfPage_CmbLstOption2 {
            get {
                return ResourceManager.GetString("ConfPage_CmbLstOption2", resourceCulture);
            }
        }
        
        internal static string ConfPage_Desc {
            get {
                return ResourceManager.GetString("ConfPage_Desc", resourceCulture);
            }
        }
        
        internal static string ConfPage_lblCmbLst {
            get {
                return ResourceManager.GetString("ConfPage_lblCmbLst", resourceCulture);
            }
        }
        
        internal static string ConfPage_mLblTitleDocList {
            get {
                return ResourceManager.GetString("ConfPage_mLblTitleDocList", resourceCulture);
            }
        }
        
        internal static string ConfPage_Title {
            get {
                return ResourceManager.GetString("ConfPage_Title", resourceCulture);
            }
        }
        
        internal static string ConfVer_Desc {
            get {
                return ResourceManager.GetString("ConfVer_Desc", resourceCulture);
            }
        }
        
        internal static string ConfVer_Title {
            get {
                return ResourceManager.GetString("ConfVer_Title", resourceCulture);
            }
        }
        
        internal static string ConfVerApproval_Desc {
            get {
                return ResourceManager.GetString("ConfVerApproval_Desc", resourceCulture);
            }
        }
        
        internal static string ConfVerApproval_Title {
            get {
                return ResourceManager.GetString("ConfVerApproval_Title", resourceCulture);
            }
        }
        
        internal static string ContentApproval_LabelText {
            get {
                return ResourceManager.GetString("ContentApproval_LabelText", resourceCulture);
            }
        }
        
        internal static string docApproval_Option1 {
            get {
                return ResourceManager.GetString("docApproval_Option1", resourceCulture);
            }
        }
        
        internal static string docApproval_Option2 {
            get {
                return ResourceManager.GetString("docApproval_Option2", resourceCulture);
            }
        }
        
        internal static string DocCheckOut_LabelText {
            get {
                return ResourceManager.GetString("DocCheckOut_LabelText", resourceCulture);
            }
        }
        
        internal static string docCheckOut_Option1 {
            get {
                return ResourceManager.GetString("docCheckOut_Option1", resourceCulture);
            }
        }
        
        internal static string docCheckOut_Option2 {
            get {
                return ResourceManager.GetString("docCheckOut_Option2", resourceCulture);
            }
        }
        
        internal static string DocSecurity_Labeltext {
            get {
                return ResourceManager.GetString("DocSecurity_Labeltext", resourceCulture);
            }
        }
        
        internal static string docSecurity_Option1 {
            get {
                return ResourceManager.GetString("docSecurity_Option1", resourceCulture);
            }
        }
        
        internal static string docSecurity_Option2 {
            get {
                return ResourceManager.GetString("docSecurity_Option2", resourceCulture);
            }
        }
        
        internal static string docSecurity_Option3 {
            get {
                return ResourceManager.GetString("docSecurity_Option3", resourceCulture);
            }
        }
        
        internal static string DocumentCheckOut_Desc {
            get {
                return ResourceManager.GetString("DocumentCheckOut_Desc", resourceCulture);
            }
        }
        
        internal static string DocumentCheckOut_Title {
            get {
                return ResourceManager.GetString("DocumentCheckOut_Title", resourceCulture);
            }
        }
        
        internal static string DocumentItemSecurity_Desc {
            get {
                return ResourceManager.GetString("DocumentItemSecurity_Desc", resourceCulture);
            }
        }
        
        internal static string DocumentItemSecurity_Title {
            get {
                return ResourceManager.GetString("DocumentItemSecurity_Title", resourceCulture);
            }
        }
        
        internal static string DocumentMajorMinorLimit_Desc {
            get {
                return ResourceManager.GetString("DocumentMajorMinorLimit_Desc", resourceCulture);
            }
        }
        
        internal static string DocumentVersion_Desc {
            get {
                return ResourceManager.GetString("DocumentVersion_Desc", resourceCulture);
            }
        }
        
        internal static string DocumentVersion_Title {
            get {
                return ResourceManager.GetString("DocumentVersion_Title", resourceCulture);
            }
        }
        
        internal static string DocVersion_LabelText_Versioning {
            get {
                return ResourceManager.GetString("DocVersion_LabelText_Versioning", resourceCulture);
            }
        }
        
        internal static string docVersion_Optioin1 {
            get {
                return ResourceManager.GetString("docVersion_Optioin1", resourceCulture);
            }
        }
        
        internal static string docVersion_Optioin2 {
            get {
                return ResourceManager.GetString("docVersion_Optioin2", resourceCulture);
            }
        }
        
        internal static string docVersion_Optioin3 {
            get {
                return ResourceManager.GetString("docVersion_Optioin3", resourceCulture);
            }
        }
        
        internal static string mbtnOk {
            get {
                return ResourceManager.GetString("mbtnOk", resourceCulture);
            }
        }
        
        internal static string MenuSharePointDescGroup {
            get {
                return ResourceManager.GetString("MenuSharePointDescGroup", resourceCulture);
            }
        }
        
        internal static string MenuSharePointTitleCustomAction {
            get {
                return ResourceManager.GetString("MenuSharePointTitleCustomAction", resourceCulture);
            }
        }
        
        internal static string MenuSharePointTitleGroup {
            get {
                return ResourceManager.GetString("MenuSharePointTitleGroup", resourceCulture);
            }
        }
        
        internal static string RemoveAction {
            get {
                return ResourceManager.GetString("RemoveAction", resourceCulture);
            }
        }
        
        internal static string RibbonGroupAdvSettingsDesc {
            get {
                return ResourceManager.GetString("RibbonGroupAdvSettingsDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupAdvSettingsTitle {
            get {
                return ResourceManager.GetString("RibbonGroupAdvSettingsTitle", resourceCulture);
            }
        }
        
        internal static string RibbonGroupAudienceCommandDesc {
            get {
                return ResourceManager.GetString("RibbonGroupAudienceCommandDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupAudienceCommandLabel {
            get {
                return ResourceManager.GetString("RibbonGroupAudienceCommandLabel", resourceCulture);
            }
        }
        
        internal static string RibbonGroupAudienceDesc {
            get {
                return ResourceManager.GetString("RibbonGroupAudienceDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupAudienceTitle {
            get {
                return ResourceManager.GetString("RibbonGroupAudienceTitle", resourceCulture);
            }
        }
        
        internal static string RibbonGroupDeleteCommandDesc {
            get {
                return ResourceManager.GetString("RibbonGroupDeleteCommandDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupDeleteCommandLabel {
            get {
                return ResourceManager.GetString("RibbonGroupDeleteCommandLabel", resourceCulture);
            }
        }
        
        internal static string RibbonGroupDeleteDesc {
            get {
                return ResourceManager.GetString("RibbonGroupDeleteDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupDeleteTitle {
            get {
                return ResourceManager.GetString("RibbonGroupDeleteTitle", resourceCulture);
            }
        }
        
        internal static string RibbonGroupMetadataCommandDesc {
            get {
                return ResourceManager.GetString("RibbonGroupMetadataCommandDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupMetadataCommandLabel {
            get {
                return ResourceManager.GetString("RibbonGroupMetadataCommandLabel", resourceCulture);
            }
        }
        
        internal static string RibbonGroupMetadataDesc {
            get {
                return ResourceManager.GetString("RibbonGroupMetadataDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupMetadataTitle {
            get {
                return ResourceManager.GetString("RibbonGroupMetadataTitle", resourceCulture);
            }
        }
        
        internal static string RibbonGroupPermissionCommandDesc {
            get {
                return ResourceManager.GetString("RibbonGroupPermissionCommandDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupPermissionCommandLabel {
            get {
                return ResourceManager.GetString("RibbonGroupPermissionCommandLabel", resourceCulture);
            }
        }
        
        internal static string RibbonGroupPermissionDesc {
            get {
                return ResourceManager.GetString("RibbonGroupPermissionDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupPermissionTitle {
            get {
                return ResourceManager.GetString("RibbonGroupPermissionTitle", resourceCulture);
            }
        }
        
        internal static string RibbonGroupRatingCommandDesc {
            get {
                return ResourceManager.GetString("RibbonGroupRatingCommandDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupRatingCommandLabel {
            get {
                return ResourceManager.GetString("RibbonGroupRatingCommandLabel", resourceCulture);
            }
        }
        
        internal static string RibbonGroupRatingDesc {
            get {
                return ResourceManager.GetString("RibbonGroupRatingDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupRatingTitle {
            get {
                return ResourceManager.GetString("RibbonGroupRatingTitle", resourceCulture);
            }
        }
        
        internal static string RibbonGroupSaveCommandDesc {
            get {
                return ResourceManager.GetString("RibbonGroupSaveCommandDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupSaveCommandLabel {
            get {
                return ResourceManager.GetString("RibbonGroupSaveCommandLabel", resourceCulture);
            }
        }
        
        internal static string RibbonGroupSaveDesc {
            get {
                return ResourceManager.GetString("RibbonGroupSaveDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupSaveTitle {
            get {
                return ResourceManager.GetString("RibbonGroupSaveTitle", resourceCulture);
            }
        }
        
        internal static string RibbonGroupVersioningAdvSettingsDesc {
            get {
                return ResourceManager.GetString("RibbonGroupVersioningAdvSettingsDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupVersioningAdvSettingsLabel {
            get {
                return ResourceManager.GetString("RibbonGroupVersioningAdvSettingsLabel", resourceCulture);
            }
        }
        
        internal static string RibbonGroupVersioningCommandDesc {
            get {
                return ResourceManager.GetString("RibbonGroupVersioningCommandDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupVersioningCommandLabel {
            get {
                return ResourceManager.GetString("RibbonGroupVersioningCommandLabel", resourceCulture);
            }
        }
        
        internal static string RibbonGroupVersioningDesc {
            get {
                return ResourceManager.GetString("RibbonGroupVersioningDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupVersioningTitle {
            get {
                return ResourceManager.GetString("RibbonGroupVersioningTitle", resourceCulture);
            }
        }
        
        internal static string RibbonGroupWorkflowCommandDesc {
            get {
                return ResourceManager.GetString("RibbonGroupWorkflowCommandDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupWorkflowCommandLabel {
            get {
                return ResourceManager.GetString("RibbonGroupWorkflowCommandLabel", resourceCulture);
            }
        }
        
        internal static string RibbonGroupWorkflowDesc {
            get {
                return ResourceManager.GetString("RibbonGroupWorkflowDesc", resourceCulture);
            }
        }
        
        internal static string RibbonGroupWorkflowTitle {
            get {
                return ResourceManager.GetString("RibbonGroupWorkflowTitle", resourceCulture);
            }
        }
        
        internal static string RibbonTabDesc {
            get {
                return ResourceManager.GetString("RibbonTabDesc", resourceCulture);
            }
        }
        
        internal static string RibbonTabTitle {
            get {
                return ResourceManager.GetString("RibbonTabTitle", resourceCulture);
            }
        }
        
        internal static string txtNumberDraftVs_Text {
            get {
                return ResourceManager.GetString("txtNumberDraftVs_Text", resourceCulture);
            }
        }
        
        internal static string txtNumberMajorVs_Text {
            get {
                return ResourceManager.GetString("txtNumberMajorVs_Text", resourceCulture);
            }
        }
        
        internal static string txtNumberMajorVsValidation {
            get {
                return ResourceManager.GetString("txtNumberMajorVsValidation", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
