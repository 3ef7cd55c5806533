// Stand-in for UIWidgets: Accordion, sections whose content is shown when they are open.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UIWidgets
{
    [Serializable]
    public class AccordionItem
    {
        public string Id;
        public GameObject ToggleObject;
        public GameObject ContentObject;
        public bool Open;

        public void SetActive(bool active)
        {
            if (ToggleObject != null)
            {
                ToggleObject.SetActive(active);
            }
            if (ContentObject != null)
            {
                ContentObject.SetActive(active && Open);
            }
        }
    }

    public class Accordion : MonoBehaviour
    {
        public bool OnlyOneOpen;

        private readonly List<AccordionItem> dataSource = new List<AccordionItem>();

        public List<AccordionItem> DataSource
        {
            get { return dataSource; }
        }

        public void Open(AccordionItem item)
        {
            if (item == null || item.Open)
            {
                return;
            }
            if (OnlyOneOpen)
            {
                foreach (AccordionItem other in dataSource)
                {
                    if (other != item && other.Open)
                    {
                        Close(other);
                    }
                }
            }
            item.Open = true;
            if (item.ContentObject != null)
            {
                item.ContentObject.SetActive(true);
            }
        }

        public void Close(AccordionItem item)
        {
            if (item == null || !item.Open)
            {
                return;
            }
            item.Open = false;
            if (item.ContentObject != null)
            {
                item.ContentObject.SetActive(false);
            }
        }

        public void ToggleItem(AccordionItem item)
        {
            if (item == null)
            {
                return;
            }
            if (item.Open)
            {
                Close(item);
            }
            else
            {
                Open(item);
            }
        }
    }
}
