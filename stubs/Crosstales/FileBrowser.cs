// Stand-in for the Crosstales File Browser asset: the native open-file, open-folder and save dialogs.
// No window can be shown here; each dialog answers with what the host's `choose` line gave
// (UnityEngine.HostDialogs.Next(): the chosen paths, none meaning cancelled). The plain forms return
// the answer and raise the completion event at once; the Async forms raise it on the next frame.
// ShowFile/ShowFolder print the path they would reveal in the OS file manager.
using System;
using System.Linq;
using UnityEngine;

namespace Crosstales.FB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;
        public ExtensionFilter(string filterName, params string[] filterExtensions) { Name = filterName; Extensions = filterExtensions; }
    }

    public class FileBrowser : MonoBehaviour
    {
        static FileBrowser s_Instance;
        /// <summary>The scene's file browser, made when first asked for (again after a scene reload).</summary>
        public static FileBrowser Instance => s_Instance != null ? s_Instance : (s_Instance = new GameObject("FileBrowser").AddComponent<FileBrowser>());

        /// <summary>(selected, first file or null, all files)</summary>
        public event Action<bool, string, string[]> OnOpenFilesComplete;
        /// <summary>(selected, first folder or null, all folders)</summary>
        public event Action<bool, string, string[]> OnOpenFoldersComplete;
        /// <summary>(selected, file or "")</summary>
        public event Action<bool, string> OnSaveFileComplete;

        /// <summary>The opened file's content, read only on the web platform (never here).</summary>
        public byte[] CurrentOpenSingleFileData { get; private set; }
        /// <summary>The content a save writes on the web platform.</summary>
        public byte[] CurrentSaveFileData { get; set; }

        static string[] Answer(bool multiple)
        {
            string[] paths = HostDialogs.Next();
            return multiple ? paths : paths.Take(1).ToArray();
        }
        void FilesDone(string[] paths) => OnOpenFilesComplete?.Invoke(paths.Length > 0, paths.FirstOrDefault(), paths);
        void FoldersDone(string[] paths) => OnOpenFoldersComplete?.Invoke(paths.Length > 0, paths.FirstOrDefault(), paths);
        void SaveDone(string path) => OnSaveFileComplete?.Invoke(path.Length > 0, path);

        public string[] OpenFiles(string title, string directory, string defaultName, params ExtensionFilter[] extensions)
        {
            string[] paths = Answer(true);
            FilesDone(paths);
            return paths;
        }
        public string OpenSingleFolder()
        {
            string[] paths = Answer(false);
            FoldersDone(paths);
            return paths.FirstOrDefault() ?? "";
        }
        public string[] OpenFolders()
        {
            string[] paths = Answer(true);
            FoldersDone(paths);
            return paths;
        }
        public string SaveFile(string defaultName, params string[] extensions)
        {
            string path = Answer(false).FirstOrDefault() ?? "";
            SaveDone(path);
            return path;
        }

        public void OpenSingleFileAsync(params string[] extensions) => Later(Answer(false), FilesDone);
        public void OpenSingleFileAsync(string title, string directory, string defaultName, params ExtensionFilter[] extensions) => Later(Answer(false), FilesDone);
        public void OpenFilesAsync(bool multiselect, params string[] extensions) => Later(Answer(multiselect), FilesDone);
        public void OpenSingleFolderAsync() => Later(Answer(false), FoldersDone);
        public void SaveFileAsync(string title, string directory, string defaultName, params string[] extensions)
            => Later(Answer(false).FirstOrDefault() ?? "", SaveDone);

        static void Later<T>(T answer, Action<T> done) => EngineLoop.RunOnMainThread(() => done(answer));

        public static void ShowFile(string file) => Debug.Log("ShowFile: " + file);
        public static void ShowFolder(string folder) => Debug.Log("ShowFolder: " + folder);
    }
}
