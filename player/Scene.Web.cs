// The saved scene's content for the diagnostics: the connection diagnostic's six result
// rows (child 0 of each row's result the spinner, 1-3 the pass, warning and fail icons), the
// background colours it switches between and the end-edit events the inspector wired to its IP and
// port fields.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class SceneWeb
{
    [SceneSetup]
    static void Setup(SceneBuilder b)
    {
        ConnectionDiagnostic cd = b.Get<ConnectionDiagnostic>();
        cd.DP_IP = Row(b, "IP", cd.transform);
        cd.DP_Dual_IP = Row(b, "Dual_IP", cd.transform);
        cd.DP_Firewall = Row(b, "Firewall", cd.transform);
        cd.DP_VLAN = Row(b, "VLAN", cd.transform);
        cd.DP_SDK_Lib = Row(b, "SDK_Lib", cd.transform);
        cd.DP_Broadcast = Row(b, "Broadcast", cd.transform);
        // Translucent backgrounds: default, pass, caution, fail (the texts take them opaque).
        cd.Color_Default = new Color(1f, 1f, 1f, 0.1f);
        cd.Color_Pass = new Color(0f, 1f, 0f, 0.3f);
        cd.Color_Caution = new Color(1f, 0.8f, 0f, 0.3f);
        cd.Color_Fail = new Color(1f, 0f, 0f, 0.3f);
        cd.TargetIP = b.Widget<TMP_InputField>("TargetIP", cd.transform);
        cd.TargetIP.onEndEdit.AddListener(s => cd.UI_IsValidIPAddress());
        cd.TargetPort = b.Widget<TMP_InputField>("TargetPort", cd.transform);
        cd.TargetPort.onEndEdit.AddListener(s => cd.UI_IsValidPort());
    }

    static ConnectionDiagnostic.DiagnosticParts Row(SceneBuilder b, string name, Transform parent)
    {
        GameObject row = b.Named(name, parent);
        Transform result = b.Named("Result", row.transform).transform;
        foreach (string icon in new[] { "Testing", "Pass", "Warning", "Fail" }) b.Named(icon, result).SetActive(false);
        return new ConnectionDiagnostic.DiagnosticParts { Background = row.AddComponent<Image>(), Result = result };
    }
}
