/*
 * Starts the beginner tutorial by opening the homepage top panel, sliding the function tab's
 * window out, and logging that it ran.
 */
using UnityEngine;
using UnityEngine.Profiling;
using CommandTerminal;
using Michsky.UI.Shift;

public class TutorialsMessages : MonoBehaviour
{
    public FriendsPanelManager FunctionPanelTab;
    public void InitializeStarterTutorial()
    {
        PanelState.Instance.OpenTopPanel(PanelState.TopPanels.Homepage);
        FunctionPanelTab.WindowOut();
        Debug.Log("InitializeStarterTutorial");
    }
}
