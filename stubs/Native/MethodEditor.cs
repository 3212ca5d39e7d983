// Stands in for the native half of the mixed-mode method editor:
// CMethodEditDlg (mode change, modified flag at 660, update of one control, page refresh),
// CChannelPage's channel check and select, CScanPage's method, CoreFLRXmlMethod's XML text, and
// the TalrelorXmlFloat (value at 0) and TalrelorXmlEnum (value at 0, text count at 4, text
// table at 8) fields of a method.
using System.Globalization;

internal partial class Module1
{
    /// <summary>The user's answer when the editor asks whether to change mode (set by a caller).</summary>
    internal static bool RefuseModeChange;

    // CMethodEditDlg::ChangeMode: an accepted mode becomes the dialog's mode (offset 796).
    internal unsafe static bool MethodEditDlgChangeMode(CMethodEditDlg* dialog, int mode)
    {
        if (RefuseModeChange)
        {
            return false;
        }
        *(int*)((nint)dialog + 796) = mode;
        return true;
    }

    // CMethodEditDlg::RefreshPages: the controls show the dialog's values again.
    internal unsafe static void MethodEditDlgRefreshPages(CMethodEditDlg* dialog) => WndUpdateData((CWnd*)dialog, 0);

    // CMethodEditDlg::SetModified
    internal unsafe static void MethodEditDlgSetModified(CMethodEditDlg* dialog, int modified) => *(int*)((nint)dialog + 660) = modified;

    // CMethodEditDlg::UpdateControl(id)
    internal unsafe static void MethodEditDlgUpdateControl(CMethodEditDlg* dialog, uint id) => NativeWindow.Child(*(int*)((nint)dialog + 32), (int)id).Note("UpdateControl");

    // CoreFLRXmlMethod::GetXml: the method's value (float at 80) and mode (enum at 208) as XML.
    internal unsafe static char* CoreFLRXmlMethodGetXml(int method)
    {
        string xml = string.Format(CultureInfo.InvariantCulture, "<Method value=\"{0}\" mode=\"{1}\"/>", *(float*)(method + 80), *(int*)(method + 208));
        fixed (char* text = xml)
        {
            return (char*)SysAllocString(text);
        }
    }

    // CScanPage::GetMethod: the method of the page's method edit dialog.
    internal unsafe static CoreFLRXmlMethod* ScanPageGetMethod(CScanPage* page) => MethodEditDlgGetMethod(ScanPageGetMethodEditDlg(page));

    unsafe static bool ChannelChecked(CChannelPage* page, int channel) => *(int*)((nint)page + 3452 + channel * 4) != 0;

    // CChannelPage::OnChannelCheck: the channel's controls follow its check box.
    internal unsafe static void ChannelPageOnChannelCheck(CChannelPage* page, int channel, bool update)
    {
        if (update)
        {
            WndUpdateData((CWnd*)page, 1);
        }
        bool shown = NativeWindow.Of(*(int*)(*(int*)((nint)page + 3704 + channel * 48 + 8) + 32)).Shown;
        ChannelPageUpdateChannelControls(page, channel, shown, ChannelChecked(page, channel));
    }

    // CChannelPage::SelectChannel: only the selected channel's controls are shown.
    internal unsafe static void ChannelPageSelectChannel(CChannelPage* page, int channel)
    {
        WndUpdateData((CWnd*)page, 1);
        for (int i = 0; i < 4; i++)
        {
            ChannelPageUpdateChannelControls(page, i, i == channel, ChannelChecked(page, i));
        }
    }

    // TalrelorXmlFloat::operator!=
    internal unsafe static bool XmlFloatNotEquals(TalrelorXmlFloat* field, float value) => *(float*)field != value;

    // TalrelorXmlFloat::operator=
    internal unsafe static void XmlFloatAssign(TalrelorXmlFloat* field, float value) => *(float*)field = value;

    // TalrelorXmlEnum::operator int
    internal unsafe static int XmlEnumGetValue(TalrelorXmlEnum* field) => *(int*)field;

    // TalrelorXmlEnum::operator=
    internal unsafe static void XmlEnumAssign(TalrelorXmlEnum* field, int value) => *(int*)field = value;

    /// <summary>TalrelorXmlEnum's set-up: its value and its texts, one a value from 0.</summary>
    internal unsafe static void XmlEnumInit(TalrelorXmlEnum* field, int value, params string[] texts)
    {
        var table = (int*)LowMemory.Alloc(texts.Length * 4);
        for (int i = 0; i < texts.Length; i++)
        {
            table[i] = (int)LowMemory.Ansi(texts[i]);
        }
        *(int*)field = value;
        *(int*)((nint)field + 4) = texts.Length;
        *(int*)((nint)field + 8) = (int)table;
    }

    // TalrelorXmlEnum::FillCombo: the texts from value `first` on; select puts the current value.
    internal unsafe static void XmlEnumFillCombo(TalrelorXmlEnum* field, CComboBox* combo, int first, bool select)
    {
        ComboResetContent(combo);
        var table = (int*)*(int*)((nint)field + 8);
        for (int i = first; i < *(int*)((nint)field + 4); i++)
        {
            ComboAddString(combo, (sbyte*)table[i]);
        }
        if (select)
        {
            ComboSetCurSel(combo, *(int*)field - first);
        }
    }
}
