<%-- Stand-in for SharePoint's web part page, tool pane and personalization store: hosts one ChartWebPart,
     shows its editor parts with an OK button and keeps the web part's property in application state. --%>
<%@ Page Language="C#" %>
<%@ Import Namespace="System.Reflection" %>
<%@ Import Namespace="System.Web.UI.WebControls.WebParts" %>
<%@ Import Namespace="ValleTro.SharePoint.WebParts" %>
<script runat="server">
    private const string PROPERTY_KEY = "ChartWebPart1.ColumnSelectorXml";
    private ChartWebPart _webPart;
    private EditorPartCollection _editorParts;

    /// <summary>
    /// Adds the web part and its editor parts; Mono has no web part manager or editor zone,
    /// so the editor parts' private fields webPartToEdit and zone are set here.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {
        _webPart = new ChartWebPart();
        _webPart.ID = "ChartWebPart1";
        _webPart.ColumnSelectorXml = (string)Application[PROPERTY_KEY];
        webPartZone.Controls.Add(_webPart);

        _editorParts = _webPart.CreateEditorParts();
        foreach (EditorPart editorPart in _editorParts)
        {
            typeof(EditorPart).GetField("webPartToEdit", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editorPart, _webPart);
            typeof(EditorPart).GetField("zone", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editorPart, editorZone);
            editorZone.Controls.Add(editorPart);
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            foreach (EditorPart editorPart in _editorParts)
            {
                editorPart.SyncChanges();
            }
        }
    }

    protected void btnOK_Click(object sender, EventArgs e)
    {
        foreach (EditorPart editorPart in _editorParts)
        {
            if (editorPart.ApplyChanges())
            {
                Application[PROPERTY_KEY] = _webPart.ColumnSelectorXml;
                editorPart.SyncChanges();
            }
        }
    }
</script>
<html>
<head><title>ValleTro Chart Web Part</title></head>
<body>
<form id="form1" runat="server">
    <table><tr>
        <td valign="top"><asp:PlaceHolder ID="webPartZone" runat="server" /></td>
        <td valign="top">
            <asp:Panel ID="editorZone" runat="server" />
            <asp:Button ID="btnOK" runat="server" Text="OK" OnClick="btnOK_Click" />
        </td>
    </tr></table>
</form>
</body>
</html>
