/*
 * Field-only marker property attribute with no data.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class InputContextChooserAttribute : PropertyAttribute
{
}
