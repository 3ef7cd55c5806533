/*
 * Property attribute built by one of two constructors: the bool one sets only SubHeader (false by
 * default), the string one sets only Header, leaving the other property at its default.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class HeaderAttribute : PropertyAttribute
{
    public HeaderAttribute(bool subHeader = false)
    {
        SubHeader = subHeader;
    }

    public HeaderAttribute(string header)
    {
        Header = header;
    }

    public bool SubHeader { get; private set; }

    public string Header { get; private set; }
}
