// Stand-in for the Universal Drag & Drop plug-in: files dragged from the OS onto the window. Fed by
// the host's `drop` line (UnityEngine.HostDialogs.Dropped): a drop is a drag entering the window and
// the drop of its paths. Each on* call sets the callback for that step.
using System;
using UnityEngine;

namespace UniversalDragDrop
{
    public static class DragDrop
    {
        static Action s_Enter, s_Exit;
        static Action<string[]> s_Drop;

        static DragDrop() { HostDialogs.Dropped += paths => { s_Enter?.Invoke(); s_Drop?.Invoke(paths); }; }

        public static void onDragEnter(Action callback) => s_Enter = callback;
        public static void onDragExit(Action callback) => s_Exit = callback;
        public static void onDrop(Action<string[]> callback) => s_Drop = callback;
    }
}
