// Stand-in for uFileBrowser: an in-game file picker. It lists the real directories and files of this machine
// and raises OnSubmit with the chosen file's path (or OnCancel), then hides itself.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace uFileBrowser
{
    public class FileBrowser : MonoBehaviour
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public string[] FileExtensions = new string[0];
        public SubmitEvent OnSubmit = new SubmitEvent();
        public UnityEvent OnCancel = new UnityEvent();

        private string currentDirectory;

        public string CurrentDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(currentDirectory))
                    currentDirectory = Directory.GetCurrentDirectory();
                return currentDirectory;
            }
        }

        public void Navigate(string directory)
        {
            if (!Directory.Exists(directory))
                return;
            currentDirectory = Path.GetFullPath(directory);
        }

        public void NavigateUp()
        {
            var parent = Directory.GetParent(CurrentDirectory);
            if (parent != null)
                currentDirectory = parent.FullName;
        }

        public List<string> GetDirectories()
        {
            var result = new List<string>();
            try
            {
                result.AddRange(Directory.GetDirectories(CurrentDirectory));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
            }
            result.Sort(StringComparer.OrdinalIgnoreCase);
            return result;
        }

        public List<string> GetFiles()
        {
            var result = new List<string>();
            try
            {
                foreach (var file in Directory.GetFiles(CurrentDirectory))
                {
                    if (MatchesExtension(file))
                        result.Add(file);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
            }
            result.Sort(StringComparer.OrdinalIgnoreCase);
            return result;
        }

        public void Submit(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return;
            if (!Path.IsPathRooted(filePath))
                filePath = Path.Combine(CurrentDirectory, filePath);
            if (!File.Exists(filePath) || !MatchesExtension(filePath))
                return;
            gameObject.SetActive(false);
            OnSubmit.Invoke(filePath);
        }

        public void Cancel()
        {
            gameObject.SetActive(false);
            OnCancel.Invoke();
        }

        private bool MatchesExtension(string file)
        {
            if (FileExtensions == null || FileExtensions.Length == 0)
                return true;
            var extension = Path.GetExtension(file).TrimStart('.');
            foreach (var allowed in FileExtensions)
            {
                if (string.Equals(allowed.TrimStart('.'), extension, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
