// Stand-in for UIWidgets: Dialog, a titled message with named buttons (state only; a program or a test presses a button by invoking its action).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UIWidgets
{
    public class DialogActions : Dictionary<string, Func<bool>>
    {
    }

    public class Dialog : MonoBehaviour
    {
        private static readonly List<Dialog> openDialogs = new List<Dialog>();

        public string Title { get; private set; }
        public string Message { get; private set; }
        public DialogActions Buttons { get; private set; }
        public string FocusButton { get; private set; }
        public bool Modal { get; private set; }
        public bool IsOpen { get; private set; }

        public Dialog Template()
        {
            Dialog copy = Instantiate(this);
            copy.gameObject.SetActive(false);
            return copy;
        }

        /// <summary>
        /// The position, icon, modalSprite, modalColor and canvas arguments are ignored here;
        /// UIWidgets uses them to place and draw the dialog.
        /// </summary>
        public void Show(string title = null, string message = null, DialogActions buttons = null, string focusButton = null, Vector3? position = null, Sprite icon = null, bool modal = false, Sprite modalSprite = null, Color? modalColor = null, Canvas canvas = null)
        {
            Title = title;
            Message = message;
            Buttons = buttons ?? new DialogActions();
            FocusButton = focusButton;
            Modal = modal;
            IsOpen = true;
            gameObject.SetActive(true);
            openDialogs.Add(this);
        }

        public static bool Close()
        {
            if (openDialogs.Count == 0)
            {
                return true;
            }
            Dialog dialog = openDialogs[openDialogs.Count - 1];
            openDialogs.RemoveAt(openDialogs.Count - 1);
            if (dialog != null)
            {
                dialog.IsOpen = false;
                dialog.gameObject.SetActive(false);
                Destroy(dialog.gameObject);
            }
            return true;
        }
    }
}
