// What the host's `choose` and `drop` lines hand to the stand-ins of the file dialogs and of the
// drag-and-drop plug-in: the paths the next dialog answers, and the files dropped on the window.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class HostDialogs
    {
        static readonly Queue<string[]> s_Answers = new Queue<string[]>();
        public static event Action<string[]> Dropped;
        public static void Choose(string[] paths) { lock (s_Answers) s_Answers.Enqueue(paths); }
        /// <summary>The next dialog's answer: the chosen paths, or none (cancelled) when nothing was chosen.</summary>
        public static string[] Next() { lock (s_Answers) return s_Answers.Count > 0 ? s_Answers.Dequeue() : new string[0]; }
        public static void Drop(string[] paths) => Dropped?.Invoke(paths);
    }
}
