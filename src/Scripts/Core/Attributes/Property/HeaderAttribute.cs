using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class HeaderAttribute : PropertyAttribute
{
    public HeaderAttribute(bool subHeader = false)
    {
        SubHeader = subHeader;
    }

    public bool SubHeader { get; private set; }
}
